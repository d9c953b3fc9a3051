/*
 * Lets the user pick one of five font steps with a slider, snapping it to whole values and writing
 * a matching set of five sizes into the shared static fields on App. Each step raises every size
 * by 5 points, and the page's own label and title follow the medium size.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PhotoManager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            // Adds 20 points of top padding only on iOS; other platforms keep whatever padding
            // they already have.
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            sliderFontSize.ValueChanged += (sender, args) =>
            {

                // Writing the rounded value back raises ValueChanged again with a whole number,
                // which rounds to itself, so the handler re-enters only once more. Math.Round
                // rounds halves to even, so 2.5 becomes 2.
                sliderFontSize.Value = Math.Round(args.NewValue);

                // Values that round outside 1 to 5 match no case and leave the App sizes
                // unchanged. Example: 3.4 rounds to 3, giving "Medium" with sizes 15 to 35 and a
                // medium size of 25.
                switch (Math.Round(args.NewValue))
                {
                    case 1:
                        labelFontsize.Text = "Micro";
                        App.microFont = 5;
                        App.smallFont = 10;
                        App.mediumFont = 15;
                        App.largeFont = 20;
                        App.hugeFont = 25;
                        break;

                    case 2:
                        labelFontsize.Text = "Small";
                        App.microFont = 10;
                        App.smallFont = 15;
                        App.mediumFont = 20;
                        App.largeFont = 25;
                        App.hugeFont = 30;
                        break;

                    case 3:
                        labelFontsize.Text = "Medium";
                        App.microFont = 15;
                        App.smallFont = 20;
                        App.mediumFont = 25;
                        App.largeFont = 30;
                        App.hugeFont = 35;
                        break;

                    case 4:
                        labelFontsize.Text = "Large";
                        App.microFont = 20;
                        App.smallFont = 25;
                        App.mediumFont = 30;
                        App.largeFont = 35;
                        App.hugeFont = 40;
                        break;

                    case 5:
                        labelFontsize.Text = "Huge";
                        App.microFont = 25;
                        App.smallFont = 30;
                        App.mediumFont = 35;
                        App.largeFont = 40;
                        App.hugeFont = 45;
                        break;
                }

                labelFontsize.FontSize = App.mediumFont;
                titleFontsize.FontSize = App.mediumFont;

            };

            // Set after the handler is attached so that, if this changes the value, the Medium
            // sizes are applied at start-up; the following assignments resize both labels even
            // when no change event fires.
            sliderFontSize.Value = 3;
            labelFontsize.FontSize = App.mediumFont;
            titleFontsize.FontSize = App.mediumFont;
        }
    }
}
