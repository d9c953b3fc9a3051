/*
 * Edits either the text or the background color of App.editingPreset, chosen by the string passed
 * to the constructor. Three RGB sliders, three number entries and a hex entry are kept in step,
 * and colorFrame shows the current color as a preview. The constructor seeds every control from
 * the preset's current color. Handlers are attached in OnAppearing and detached in OnDisappearing.
 * Select writes the preview color into the chosen preset field and pops the page, while Back pops
 * without writing anything.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PhotoManager.Services;

namespace PhotoManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPicker : ContentPage
    {
        /// <summary>
        /// "Text" or "Background" picks the preset field to read and write. Any other value, or
        /// null from the parameterless constructor, means nothing is seeded and nothing is saved.
        /// </summary>
        string Colortype;

        public ColorPicker()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                // Adds top padding on iOS only; other platforms keep the default padding.
                this.Padding = new Thickness(0, 20, 0, 0);
            }
        }

        public ColorPicker(string type)
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }

            Colortype = type;

            if (Colortype == "Text")
            {
                // Setup runs before OnAppearing attaches the handlers, so setting the sliders here
                // does not fire the SliderXChanged handlers.
                Setup(App.editingPreset.TextColor);
            }
            else if (Colortype == "Background")
            {
                Setup(App.editingPreset.BackgroundColor);
            }
        }

        protected override void OnAppearing()
        {
            // Subscribing here and unsubscribing in OnDisappearing keeps each handler attached
            // once, even when the page appears again after being covered.
            buttonBack.Clicked += Back;
            buttonSelect.Clicked += ComfirmColor;

            sliderR.ValueChanged += SliderRChanged;
            sliderG.ValueChanged += SliderGChanged;
            sliderB.ValueChanged += SliderBChanged;

            entryR.Unfocused += RUnfocused;
            entryG.Unfocused += GUnfocused;
            entryB.Unfocused += BUnfocused;
            entryHex.Unfocused += HexUnfocused;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            buttonBack.Clicked -= Back;
            buttonSelect.Clicked -= ComfirmColor;

            sliderR.ValueChanged -= SliderRChanged;
            sliderG.ValueChanged -= SliderGChanged;
            sliderB.ValueChanged -= SliderBChanged;

            entryR.Unfocused -= RUnfocused;
            entryG.Unfocused -= GUnfocused;
            entryB.Unfocused -= BUnfocused;
            entryHex.Unfocused -= HexUnfocused;

            base.OnDisappearing();
        }

        async void Back(object sender, EventArgs args)
        {
            await Navigation.PopAsync(true);
        }

        async void ColorButton(object sender, EventArgs args)
        {
            // Assumes the sender is a Button; the cast throws otherwise. The color is the button's
            // own background, so no slider or entry is involved.
            var btn = (Button)sender;

            var color = btn.BackgroundColor;

            if (Colortype == "Text")
            {
                App.editingPreset.TextColor = color;
            }
            else if (Colortype == "Background")
            {
                App.editingPreset.BackgroundColor = color;
            }

            await Navigation.PopAsync();
        }

        void SliderRChanged(object sender, EventArgs args)
        {
            // The entry shows the rounded slider value. The other two channels are then read back
            // from their entries, so those must hold numeric text, as Setup and the Unfocused
            // handlers leave them.
            entryR.Text = Math.Round(sliderR.Value).ToString();

            var r = Convert.ToDouble(entryR.Text);
            var g = Convert.ToDouble(entryG.Text);
            var b = Convert.ToDouble(entryB.Text);
            // Color.FromRgb takes doubles in the range 0 to 1, so each 0 to 255 channel is divided
            // by 255; for example, 128 becomes about 0.502.
            var color = Color.FromRgb(r / 255, g / 255, b / 255);
            colorFrame.BackgroundColor = color;

            var hex = PresetHelpers.RGBtoHex(r, g, b);

            entryHex.Text = hex;
        }

        void SliderGChanged(object sender, EventArgs args)
        {
            entryG.Text = Math.Round(sliderG.Value).ToString();

            var r = Convert.ToDouble(entryR.Text);
            var g = Convert.ToDouble(entryG.Text);
            var b = Convert.ToDouble(entryB.Text);
            var color = Color.FromRgb(r / 255, g / 255, b / 255);
            colorFrame.BackgroundColor = color;

            var hex = PresetHelpers.RGBtoHex(r, g, b);

            entryHex.Text = hex;
        }

        void SliderBChanged(object sender, EventArgs args)
        {
            entryB.Text = Math.Round(sliderB.Value).ToString();

            var r = Convert.ToDouble(entryR.Text);
            var g = Convert.ToDouble(entryG.Text);
            var b = Convert.ToDouble(entryB.Text);
            var color = Color.FromRgb(r / 255, g / 255, b / 255);
            colorFrame.BackgroundColor = color;

            var hex = PresetHelpers.RGBtoHex(r, g, b);

            entryHex.Text = hex;
        }

        void RUnfocused(object sender, EventArgs args)
        {
            double r = -999;
            // TryParse overwrites r with 0 when parsing fails, so text such as "abc" ends up as 0
            // rather than -999.
            double.TryParse(entryR.Text, out r);
            // Clamps to the byte range: "300" becomes 255 and "-5" becomes 0.
            if (r < 0)
            {
                r = 0;
            }
            else if (r > 255)
            {
                r = 255;
            }

            // While the handlers are attached, this can fire SliderRChanged, which also rewrites
            // entryR, the preview and the hex entry.
            sliderR.Value = r;
            entryR.Text = r.ToString();

            double g = Convert.ToDouble(entryG.Text);
            double b = Convert.ToDouble(entryB.Text);
            var color = Color.FromRgb(r / 255, g / 255, b / 255);
            colorFrame.BackgroundColor = color;

            var hex = PresetHelpers.RGBtoHex(r, g, b);

            entryHex.Text = hex;
        }

        void GUnfocused(object sender, EventArgs args)
        {
            double g = -999;
            // TryParse sets g to 0 on failure; the clamp below then limits it to 0 to 255.
            double.TryParse(entryG.Text, out g);
            if (g < 0)
            {
                g = 0;
            }
            else if (g > 255)
            {
                g = 255;
            }

            sliderG.Value = g;
            entryG.Text = g.ToString();

            var r = Convert.ToDouble(entryR.Text);
            var b = Convert.ToDouble(entryB.Text);
            var color = Color.FromRgb(r / 255, g / 255, b / 255);
            colorFrame.BackgroundColor = color;

            var hex = PresetHelpers.RGBtoHex(r, g, b);

            entryHex.Text = hex;
        }

        void BUnfocused(object sender, EventArgs args)
        {
            double b = -999;
            // TryParse sets b to 0 on failure; the clamp below then limits it to 0 to 255.
            double.TryParse(entryB.Text, out b);
            if (b < 0)
            {
                b = 0;
            }
            else if (b > 255)
            {
                b = 255;
            }

            sliderB.Value = b;
            entryB.Text = b.ToString();

            var r = Convert.ToDouble(entryR.Text);
            var g = Convert.ToDouble(entryG.Text);
            var color = Color.FromRgb(r / 255, g / 255, b / 255);
            colorFrame.BackgroundColor = color;

            var hex = PresetHelpers.RGBtoHex(r, g, b);

            entryHex.Text = hex;
        }

        void Setup(Color rgb)
        {
            // Converts the 0 to 1 channels to 0 to 255. Math.Round rounds halves to even, so 0.5
            // gives 127.5, which rounds to 128.
            var r = Math.Round(rgb.R * 255);
            var g = Math.Round(rgb.G * 255);
            var b = Math.Round(rgb.B * 255);

            entryR.Text = r.ToString();
            entryG.Text = g.ToString();
            entryB.Text = b.ToString();
            sliderR.Value = r;
            sliderG.Value = g;
            sliderB.Value = b;

            entryHex.Text = PresetHelpers.RGBtoHex(r, g, b);

            // The preview is rebuilt from the hex text rather than from the unrounded Color, so it
            // matches the rounded values shown in the controls.
            colorFrame.BackgroundColor = Color.FromHex(entryHex.Text);
        }

        async void ComfirmColor(object sender, EventArgs args)
        {
            // The preview frame is the single place where every handler leaves the current color,
            // so it is what gets saved.
            var color = colorFrame.BackgroundColor;

            if (Colortype == "Text")
            {
                App.editingPreset.TextColor = color;
            }
            else if (Colortype == "Background")
            {
                App.editingPreset.BackgroundColor = color;
            }

            await Navigation.PopAsync(true);
        }

        void HexUnfocused(object sender, EventArgs args)
        {
            try
            {
                // On success, the parsed color drives the preview, sliders and entries. Setting
                // the sliders can fire their ValueChanged handlers, which rewrite the hex entry
                // from the RGB entries.
                var color = Color.FromHex(entryHex.Text);
                colorFrame.BackgroundColor = color;
                var r = Math.Round(color.R * 255);
                var g = Math.Round(color.G * 255);
                var b = Math.Round(color.B * 255);

                sliderR.Value = r;
                sliderG.Value = g;
                sliderB.Value = b;
                entryR.Text = r.ToString();
                entryG.Text = g.ToString();
                entryB.Text = b.ToString();
            }
            catch
            {
                // If anything in the try block throws, the hex text is rebuilt from the last
                // preview color, so the controls fall back to the color shown before the edit.
                entryHex.Text = PresetHelpers.HexFromXamarinRGB(colorFrame.BackgroundColor.R, colorFrame.BackgroundColor.G, colorFrame.BackgroundColor.B);

                var color = Color.FromHex(entryHex.Text);
                colorFrame.BackgroundColor = color;
                var r = Math.Round(color.R * 255);
                var g = Math.Round(color.G * 255);
                var b = Math.Round(color.B * 255);

                sliderR.Value = r;
                sliderG.Value = g;
                sliderB.Value = b;
                entryR.Text = r.ToString();
                entryG.Text = g.ToString();
                entryB.Text = b.ToString();
            }
        }
    }
}
