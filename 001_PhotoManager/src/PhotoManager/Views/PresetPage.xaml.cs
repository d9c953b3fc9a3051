/*
 * Shows the saved presets as rows of three square buttons and, depending on the mode flags, lets
 * the user pick one to carry forward or select one to edit or delete. OnAppearing reloads
 * App.presetList from App.datapath, attaches the action-button handlers and rebuilds the rows.
 * OnDisappearing detaches the handlers and empties the rows. The shared App.editingPreset holds
 * the current choice: SelectPreset, EditPreset, DeletePreset, NewPreset and NoPreset each read or
 * replace it. The gridSelect, gridEdit and gridEmpty panels are toggled to show which actions
 * apply.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PhotoManager.Services;
using PhotoManager.Views;

namespace PhotoManager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PresetPage : ContentPage
    {
        /// <summary>
        /// currentGrid is the row CreatePresetGrid is filling; it is added to stackPresets once it
        /// is full or the last tile is placed. Only the two-argument constructor sets edit and
        /// comments.
        /// </summary>
        Grid currentGrid;
        bool edit, comments;
        /// <summary>
        /// Both mode flags stay false here, so the page behaves as the plain selection page.
        /// </summary>
        public PresetPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                Padding = new Thickness(0, 20, 0, 0);
            }
        }
        /// <summary>
        /// With editEnabled the page starts with gridEmpty until a preset is tapped. With
        /// fromComments and no edit, a tapped preset only supplies its comments, and the no-preset
        /// button is hidden.
        /// </summary>
        public PresetPage(bool editEnabled, bool fromComments)
        {

            InitializeComponent();
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = new Thickness(0, 20, 0, 0);
            }
            edit = editEnabled;
            comments = fromComments;
            if (edit)
            {
                // App.moveToVariables is set false in edit mode and true in plain selection mode;
                // comments mode leaves its current value alone.
                App.moveToVariables = false;
                buttonNoPreset.IsVisible = false;
                gridSelect.IsVisible = false;
                gridEdit.IsVisible = false;
                gridEmpty.IsVisible = true;
            }
            else
            {
                if (comments)
                {
                    buttonNoPreset.IsVisible = false;
                    gridSelect.IsVisible = true;
                    gridEdit.IsVisible = false;
                    gridEmpty.IsVisible = false;
                    
                }
                else
                {
                    App.moveToVariables = true;
                    buttonNoPreset.IsVisible = true;
                    gridSelect.IsVisible = true;
                    gridEdit.IsVisible = false;
                    gridEmpty.IsVisible = false;
                }

            }
        }
        /// <summary>
        /// This runs on every appearance, including a return from a pushed page, so the panels are
        /// reset here. In edit mode any earlier selection is dropped by replacing editingPreset
        /// with a blank Preset.
        /// </summary>
        protected override void OnAppearing()
        {
            if (edit)
            {
                gridSelect.IsVisible = false;
                gridEdit.IsVisible = false;
                gridEmpty.IsVisible = true;
                App.editingPreset = new Preset();
            }
            else
            {
                gridSelect.IsVisible = true;
                gridEdit.IsVisible = false;
                gridEmpty.IsVisible = false;
            }

            // Each subscription here is matched by an unsubscription in OnDisappearing.
            buttonBack.Clicked += Back;
            buttonNoPreset.Clicked += NoPreset;
            buttonEditPreset.Clicked += EditPreset;
            buttonDeletePreset.Clicked += DeletePreset;

            // Reloading from disk on each appearance means changes saved to datapath by other
            // pages show up in the grid.
            App.presetList = PresetHelpers.LoadAllPresets(App.datapath);
            CreatePresetGrid();

            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            buttonBack.Clicked -= Back;
            buttonNoPreset.Clicked -= NoPreset;
            buttonEditPreset.Clicked -= EditPreset;
            buttonDeletePreset.Clicked -= DeletePreset;

            // Clearing currentGrid makes the next CreatePresetGrid start from a fresh row.
            stackPresets.Children.Clear();
            currentGrid = null;
            GC.Collect();
            base.OnDisappearing();
        }
        async void Back(object sender, EventArgs args)
        {
            await Navigation.PopAsync(true);
        }
        async void NoPreset(object sender, EventArgs args)
        {
            App.editingPreset = new Preset();
            await Navigation.PushAsync(new VariablePage(), true);
        }
        /// <summary>
        /// The tapped preset is found by comparing button Text with preset Name. In selection mode
        /// every match is applied, so with duplicate names the last one wins; with no match
        /// editingPreset keeps its old value. The result then goes back (comments mode) or forward
        /// to VariablePage.
        /// </summary>
        void SelectPreset(object sender, EventArgs args)
        {
            if (!edit)
            {
                Button b = (Button)sender;
                foreach (Preset p in App.presetList)
                {
                    if (b.Text == p.Name)
                    {
                        if (comments)
                        {
                            App.editingPreset.Comments = p.CopyComments();
                        }
                        else
                        {
                            App.editingPreset = p.Copy();
                        }
                    }
                }
                App.currentPreset = App.editingPreset.Name;
                if (comments)
                {
                    Navigation.PopAsync(true);
                }
                else
                {
                    Navigation.PushAsync(new VariablePage());
                }
            }
            else
            {
                // Edit mode works as a toggle. All borders are reset first, so at most one button
                // is highlighted.
                ResetSelection();

                Button b = (Button)sender;
                // If the tapped name differs from the selected one, that preset becomes the
                // selection: the first match is copied and the loop returns. Tapping the selected
                // preset again clears it back to a blank Preset.
                if (App.editingPreset.Name != b.Text)
                {
                    b.BorderColor = Color.White;
                    b.BorderWidth = 4;

                    gridEdit.IsVisible = true;
                    gridEmpty.IsVisible = false;
                    gridSelect.IsVisible = false;

                    foreach (Preset p in App.presetList)
                    {
                        if (b.Text == p.Name)
                        {
                            App.editingPreset = p.Copy();
                            return;
                        }
                    }
                }
                else
                {
                    b.BorderColor = Color.Black;
                    b.BorderWidth = 2;
                    gridEdit.IsVisible = false;
                    gridEmpty.IsVisible = true;
                    gridSelect.IsVisible = false;
                    App.editingPreset = new Preset();
                }
            }
        }
        /// <summary>
        /// The casts rely on the layout CreatePresetGrid builds: every child of stackPresets is a
        /// Grid, and every child of those grids is a Button.
        /// </summary>
        void ResetSelection()
        {
            for (int i = 0; i < stackPresets.Children.Count; i++)
            {
                Grid g = (Grid)stackPresets.Children[i];
                for (int j = 0; j < g.Children.Count; j++)
                {
                    Button b = (Button)g.Children[j];
                    b.BorderColor = Color.Black;
                    b.BorderWidth = 2;
                }
            }
        }
        /// <summary>
        /// NewPresetPage receives the selected preset's name, colours and comments as separate
        /// values taken from its Copy methods.
        /// </summary>
        async void EditPreset(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new NewPresetPage(App.editingPreset.CopyName(), App.editingPreset.CopyBackgroundColor(), App.editingPreset.CopyTextColor(), App.editingPreset.CopyComments()));
        }
        /// <summary>
        /// On confirmation, the first list entry with the same name is removed and its file is
        /// deleted. For a preset named Beach, the path is datapath + "/Beach.xml". The selection is
        /// then cleared and the grid rebuilt.
        /// </summary>
        async void DeletePreset(object sender, EventArgs args)
        {
            if (await DisplayAlert(null, "Are you sure you want to delete " + App.editingPreset.Name + "?", "Delete", "Keep"))
            {
                for (int i = 0; i < App.presetList.Count; i++)
                {
                    if (App.presetList[i].Name == App.editingPreset.Name)
                    {
                        App.presetList.Remove(App.presetList[i]);
                        break;
                    }
                }
                FileOperation.deleteFile(App.datapath + "/" + App.editingPreset.Name + ".xml");
                App.editingPreset = new Preset();
                // Nulling currentGrid makes CreatePresetGrid build a new first row instead of
                // reusing the old one.
                currentGrid = null;
                CreatePresetGrid();

                gridEdit.IsVisible = false;
                gridEmpty.IsVisible = true;
                gridSelect.IsVisible = false;
            }
        }
        async void NewPreset(object sender, EventArgs args)
        {
            App.editingPreset = new Preset();
            // The new preset starts with an empty comment list rather than none.
            App.editingPreset.Comments = new List<Comment>();
            await Navigation.PushAsync(new NewPresetPage());
        }
        /// <summary>
        /// Buttons are placed left to right. column is the 1-based slot for the next tile; reaching
        /// 4 means the row is full, so it is added and a new row begins. For example, four presets
        /// plus Create New give row one with presets 1 to 3 and row two with preset 4 and Create
        /// New.
        /// </summary>
        void CreatePresetGrid()
        {
            stackPresets.Children.Clear();
            GC.Collect();
            if (currentGrid == null)
            {
                CreateNewGrid();
            }
            // Tile side is 80% of the screen width less 4, split three ways. A screenWidth of 400
            // gives (320 - 4) / 3, about 105.3.
            double width = (App.screenWidth * .8 - 4) / 3;
            int column = 1;
            if (App.presetList != null)
            {
                foreach (Preset p in App.presetList)
                {
                    Button b = new Button
                    {
                        BackgroundColor = p.BackgroundColor,
                        TextColor = p.TextColor,
                        Text = p.Name,
                        BorderColor = Color.Black,
                        BorderWidth = 2,
                        BorderRadius = 0,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = width,
                        WidthRequest = width,
                        Margin = new Thickness(1, 1, 1, 1)
                    };

                    if (column == 4)
                    {
                        stackPresets.Children.Add(currentGrid);
                        CreateNewGrid();
                        column = 1;
                    }


                    b.Clicked += SelectPreset;
                    currentGrid.Children.Add(b, column - 1, 0);
                    column++;
                }
            }
            // The Create New tile is left out in comments mode.
            if (!comments)
            {
                Button b2 = new Button
                {
                    BackgroundColor = Color.LightGray,
                    TextColor = Color.DimGray,
                    Text = "Create New",
                    BorderColor = Color.Black,
                    BorderWidth = 2,
                    BorderRadius = 0,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = width,
                    WidthRequest = width,
                    Margin = new Thickness(1, 1, 1, 1)
                };

                // Create New follows the same wrap rule, so it opens a new row when the last one
                // is full.
                if (column == 4)
                {
                    stackPresets.Children.Add(currentGrid);
                    CreateNewGrid();
                    column = 1;
                }

                b2.Clicked += NewPreset;
                currentGrid.Children.Add(b2, column - 1, 0);
                column++;
            }

            // Adds the final row, including a partially filled one.
            if (currentGrid.Children.Count != 0 || currentGrid.Children != null)
            {
                stackPresets.Children.Add(currentGrid);
            }
        }
        /// <summary>
        /// Replaces currentGrid with an empty row of three fixed columns and one row, all with no
        /// spacing. Here the width subtracts 3 × screenDensity instead of 4; with screenWidth 400
        /// and density 2 that is (320 - 6) / 3, about 104.7.
        /// </summary>
        void CreateNewGrid()
        {
            double width = (App.screenWidth * .8 - 3 * App.screenDensity) / 3;
            currentGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            currentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
            currentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
            currentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
            currentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(width) });

            currentGrid.BackgroundColor = Color.Transparent;

        }
    }
}
