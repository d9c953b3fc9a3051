/*
 * Lets the user edit seven photo variables (latitude, longitude, bearing, distance, accuracy,
 * inclination, altitude) kept in the shared App.imageVariables list, and fill the location fields
 * from a live GPS reading. OnAppearing loads the list into the entries through Setup and attaches
 * the handlers; OnDisappearing writes the entries back through Update, detaches the same handlers
 * and stops the locator. Each entry shares a Grid with a button laid over it: tapping the button
 * makes the entry editable, and losing focus hands touches back to the button. The location panel
 * subscribes PositionChanged to the geolocator and shows readings in labels, which Accept then
 * copies into the entries.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace PhotoManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VariablePage : ContentPage
    {
        /// <summary>
        /// Kept in a field so the same delegate instance can be added to and removed from
        /// locator.PositionChanged; a fresh lambda could not be unsubscribed.
        /// </summary>
        EventHandler<PositionEventArgs> PositionChanged;
        IGeolocator locator;

        public VariablePage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            locator = CrossGeolocator.Current;

            // Latitude and longitude get eight decimals, accuracy and altitude two; for example,
            // latitude 51.5 shows as "51.50000000". A null position is ignored, so the labels keep
            // their previous text.
            PositionChanged = (s, e) =>
            {
                if (e.Position != null)
                {
                    labelLat.Text = e.Position.Latitude.ToString("0.00000000");
                    labelLng.Text = e.Position.Longitude.ToString("0.00000000");
                    labelAcc.Text = "Acc: " + e.Position.Accuracy.ToString("0.00");
                    labelAlt.Text = e.Position.Altitude.ToString("0.00");
                }
            };
        }

        protected override void OnAppearing()
        {
            // Each handler added here is removed in OnDisappearing, so returning to this page, for
            // example back from CommentPage, does not attach it twice.
            Setup();
            buttonContinue.Clicked += Continue;
            buttonBack.Clicked += Back;
            buttonLat.Clicked += FocusEntry;
            buttonLng.Clicked += FocusEntry;
            buttonAcc.Clicked += FocusEntry;
            buttonBrg.Clicked += FocusEntry;
            buttonInc.Clicked += FocusEntry;
            buttonDis.Clicked += FocusEntry;
            buttonAlt.Clicked += FocusEntry;
            entryLat.Unfocused += UnfocusEntry;
            entryLng.Unfocused += UnfocusEntry;
            entryAcc.Unfocused += UnfocusEntry;
            entryBrg.Unfocused += UnfocusEntry;
            entryInc.Unfocused += UnfocusEntry;
            entryDis.Unfocused += UnfocusEntry;
            entryAlt.Unfocused += UnfocusEntry;
            buttonLocation.Clicked += ButtonLocation_Clicked;
            buttonLocAccept.Clicked += ButtonAccept_Clicked;
            buttonLocCancel.Clicked += ButtonCancel_Clicked;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Runs on every disappearance, including pushing CommentPage and popping to root after
            // "Leave". In both cases the shared list is rewritten from the current entry text.
            Update();

            buttonContinue.Clicked -= Continue;
            buttonBack.Clicked -= Back;
            buttonLat.Clicked -= FocusEntry;
            buttonLng.Clicked -= FocusEntry;
            buttonAcc.Clicked -= FocusEntry;
            buttonBrg.Clicked -= FocusEntry;
            buttonInc.Clicked -= FocusEntry;
            buttonDis.Clicked -= FocusEntry;
            buttonAlt.Clicked -= FocusEntry;
            entryLat.Unfocused -= UnfocusEntry;
            entryLng.Unfocused -= UnfocusEntry;
            entryAcc.Unfocused -= UnfocusEntry;
            entryBrg.Unfocused -= UnfocusEntry;
            entryInc.Unfocused -= UnfocusEntry;
            entryDis.Unfocused -= UnfocusEntry;
            entryAlt.Unfocused -= UnfocusEntry;
            buttonLocation.Clicked -= ButtonLocation_Clicked;
            buttonLocAccept.Clicked -= ButtonAccept_Clicked;
            buttonLocCancel.Clicked -= ButtonCancel_Clicked;
            // Stops position updates and detaches the handler, so readings no longer reach the
            // labels once the page is gone.
            if (locator.IsListening)
                locator.StopListeningAsync();
            locator.PositionChanged -= PositionChanged;

            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Sends the hardware back button through the same confirmation. Returning true cancels
            // the default pop, so the page leaves only when the user picks "Leave".
            Back(null, null);
            return true;
        }

        async void Back(Object sender, EventArgs args)
        {
            // DisplayAlert returns true for the accept button, "Leave". PopToRootAsync then clears
            // the whole navigation stack, not just this page.
            if (await DisplayAlert(null, "Leave without saving changes?", "Leave", "Stay"))
                await Navigation.PopToRootAsync();
        }

        async void Continue(Object sender, EventArgs args)
        {
            await Navigation.PushAsync(new CommentPage(false, "Photo"));
        }

        void Setup()
        {
            // Matching is by CommentName, and unknown names are skipped. If a name repeats, the
            // last value wins. An entry with no matching comment keeps its current text.
            foreach (Comment comment in App.imageVariables)
            {
                switch (comment.CommentName)
                {
                    case "Latitude":
                        entryLat.Text = comment.CommentValue;
                        break;
                    case "Longitude":
                        entryLng.Text = comment.CommentValue;
                        break;
                    case "Bearing":
                        entryBrg.Text = comment.CommentValue;
                        break;
                    case "Distance":
                        entryDis.Text = comment.CommentValue;
                        break;
                    case "Accuracy":
                        entryAcc.Text = comment.CommentValue;
                        break;
                    case "Inclination":
                        entryInc.Text = comment.CommentValue;
                        break;
                    case "Altitude":
                        entryAlt.Text = comment.CommentValue;
                        break;
                }
            }
        }

        void Update()
        {
            // Replaces the shared list with a new one holding exactly seven comments in a fixed
            // order. Values are whatever the entries hold, possibly null or empty, and any other
            // comments are dropped.
            App.imageVariables = new List<Comment>();
            App.imageVariables.Add(new Comment
            {
                CommentName = "Latitude",
                CommentValue = entryLat.Text
            });
            App.imageVariables.Add(new Comment
            {
                CommentName = "Longitude",
                CommentValue = entryLng.Text
            });
            App.imageVariables.Add(new Comment
            {
                CommentName = "Bearing",
                CommentValue = entryBrg.Text
            });
            App.imageVariables.Add(new Comment
            {
                CommentName = "Distance",
                CommentValue = entryDis.Text
            });
            App.imageVariables.Add(new Comment
            {
                CommentName = "Accuracy",
                CommentValue = entryAcc.Text
            });
            App.imageVariables.Add(new Comment
            {
                CommentName = "Inclination",
                CommentValue = entryInc.Text
            });
            App.imageVariables.Add(new Comment
            {
                CommentName = "Altitude",
                CommentValue = entryAlt.Text
            });
        }

        void FocusEntry(Object sender, EventArgs args)
        {
            // Depends on the layout: the button is child 1 of a Grid whose child 0 is its entry.
            // The entry grows to size 35 and starts taking touches while the button stops
            // intercepting them. The placeholder is then cleared and the entry is focused.
            Button b = (Button)sender;
            Entry e = (Entry)((Grid)b.Parent).Children[0];
            e.FontSize = 35;
            e.InputTransparent = false;
            b.InputTransparent = true;
            e.Placeholder = "";
            e.Focus();
        }

        void UnfocusEntry(Object sender, EventArgs args)
        {
            // Undoes FocusEntry. The font returns to 25, touches pass through the entry to the
            // button again, and the placeholder "Unknown" shows while the entry is empty.
            Entry e = (Entry)sender;
            Button b = (Button)((Grid)e.Parent).Children[1];
            e.FontSize = 25;
            e.InputTransparent = true;
            b.InputTransparent = false;
            e.Placeholder = "Unknown";
        }

        async void ButtonLocation_Clicked(Object sender, EventArgs args)
        {
            // Works as a toggle. If the location panel is open, it stops GPS, detaches the handler
            // and returns to the main grid.
            if (gridLocation.IsVisible)
            {
                if (locator.IsListening)
                    await locator.StopListeningAsync();
                locator.PositionChanged -= PositionChanged;
                gridLocation.IsVisible = false;
                gridMain.IsVisible = true;
                buttonContinue.IsVisible = true;
                buttonLocation.IsVisible = true;
            }

            else if (!gridLocation.IsVisible)
            {
                // Stops any running session, then starts a new one with a 0.5 second minimum
                // interval and 0.5 minimum distance. The labels are reset to "Waiting for GPS" so
                // that Accept can tell whether a reading has arrived.
                if (locator.IsListening)
                    await locator.StopListeningAsync();
                await locator.StartListeningAsync(TimeSpan.FromSeconds(0.5), 0.5);
                
                labelLat.Text = "Waiting for GPS";
                labelLng.Text = "Waiting for GPS";
                labelAlt.Text = "Waiting for GPS";
                labelAcc.Text = "Acc: N/A";
                
                locator.PositionChanged += PositionChanged;
                gridLocation.IsVisible = true;
                gridMain.IsVisible = false;
                buttonLocation.IsVisible = false;
                buttonContinue.IsVisible = false;
            }
        }

        async void ButtonAccept_Clicked(Object sender, EventArgs args)
        {
            if (locator.IsListening)
                await locator.StopListeningAsync();
            locator.PositionChanged -= PositionChanged;
            gridLocation.IsVisible = false;

            // Copies readings into the entries only when the checked labels no longer show
            // "Waiting for GPS". An accuracy label of "Acc: 4.20" becomes "4.20", and "Acc: N/A"
            // becomes "0". Bearing, distance and inclination are left untouched.
            if (labelAlt.Text != "Waiting for GPS" && labelLng.Text != "Waiting for GPS" && labelAlt.Text != "Waiting for GPS")
            {
                entryLat.Text = labelLat.Text;
                entryLng.Text = labelLng.Text;

                if (labelAcc.Text != "Acc: N/A")
                    entryAcc.Text = labelAcc.Text.Replace("Acc: ", "");
                else
                    entryAcc.Text = "0";

                entryAlt.Text = labelAlt.Text;
            }


            gridMain.IsVisible = true;
            buttonLocation.IsVisible = true;
            buttonContinue.IsVisible = true;
        }

        /// <summary>
        /// Performs the same teardown as Accept but copies nothing, so the entries keep their
        /// earlier values.
        /// </summary>
        async void ButtonCancel_Clicked(Object sender, EventArgs args)
        {
            if (locator.IsListening)
                await locator.StopListeningAsync();
            locator.PositionChanged -= PositionChanged;
            if (gridLocation.IsVisible)
                gridLocation.IsVisible = false;
            gridMain.IsVisible = true;
            buttonContinue.IsVisible = true;
            buttonLocation.IsVisible = true;
        }
    }
}
