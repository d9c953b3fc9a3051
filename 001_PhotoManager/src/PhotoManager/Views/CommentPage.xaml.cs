/*
 * Shows a photo's comments, or a preset's comments, as editable name and value rows, and saves
 * them to the photo's metadata through a platform service or to a preset file. The two-argument
 * constructor picks the mode. In preset-only mode the rows edit App.editingPreset.Comments.
 * Otherwise App.imageComments and the current preset's comments are merged into App.fullComments.
 * OnAppearing rebuilds the rows from these shared App lists and attaches every handler, and
 * OnDisappearing detaches them, so other pages can change the lists in between. The result of a
 * metadata save arrives as a "SaveMetadata" message with "Success" or "Failure", which
 * metadataSaved handles.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using PhotoManager.Services;

namespace PhotoManager.Views
{
    public partial class CommentPage : ContentPage
    {
        /// <summary>
        /// True when the page edits only App.editingPreset. It is set only by the two-argument
        /// constructor, so the parameterless constructor leaves the page in photo mode.
        /// </summary>
        private bool presetOnly;
        /// <summary>
        /// SavePreset compares this with "Modify" and "Create". With any other value, a preset that
        /// already has a name is not saved.
        /// </summary>
        private string type;

        /// <summary>
        /// Text of the entry at the moment it was focused. A single field is shared by every row,
        /// and UnfocusEntry compares against it to decide whether anything changed.
        /// </summary>
        private string originalvalue;
        /// <summary>
        /// Assigned only in the two-argument constructor. OnAppearing subscribes it to the
        /// "SaveMetadata" message.
        /// </summary>
        private Action<string> metadataSaved;



        /// <summary>
        /// Applies only the iOS layout tweaks. presetOnly stays false, type stays null and
        /// metadataSaved stays unassigned.
        /// </summary>
        public CommentPage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == "iOS")
            {
                // On iOS this adds 20 units of top padding and hides the rename button. The rename
                // button is shown only on Android, further down.
                this.Padding = new Thickness(0, 20, 0, 0);
                buttonSaveRename.IsVisible = false;
            }
        }

        public CommentPage(bool preset, string PresetType)
        {
            InitializeComponent();
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = new Thickness(0, 20, 0, 0);
                buttonSaveRename.IsVisible = false;
            }

            presetOnly = preset;
            type = PresetType;

            // Preset-only mode shows the preset save and load controls and hides both photo save
            // buttons.
            if (presetOnly)
            {
                buttonSave.IsVisible = false;
                buttonSavePreset.IsVisible = true;
                buttonSaveRename.IsVisible = false;
                buttonLoadPreset.IsVisible = true;
                labelLoadPreset.IsVisible = true;
                labelSavePreset.IsVisible = true;
            }
            else
            {
                // This must run here, before OnAppearing calls loadComments, because loadComments
                // reads App.fullComments in photo mode.
                SetupFullComments();

                buttonSave.IsVisible = true;
                if (Device.RuntimePlatform == "Android")
                    buttonSaveRename.IsVisible = true;
                buttonSavePreset.IsVisible = false;
                // Loading a preset is offered only when a preset is already selected.
                if (App.currentPreset == null)
                {
                    buttonLoadPreset.IsVisible = false;
                    labelLoadPreset.IsVisible = false;
                }
                else
                {
                    buttonLoadPreset.IsVisible = true;
                    labelLoadPreset.IsVisible = true;
                }
                labelSavePreset.IsVisible = false;
            }

            // Handles the metadata save confirmation while the page is shown
            metadataSaved = async (args) =>
            {
                // Hides the loading dialog that Save or SaveAndRename opened before starting the
                // metadata save.
                UserDialogs.Instance.HideLoading();
                if (args == "Success")
                {
                    // App.newImageName is the current name after Save or the chosen name after
                    // SaveAndRename, so the toast reports whichever was used.
                    UserDialogs.Instance.Toast("Saved " + Path.GetFileName(App.newImageName) + ".", TimeSpan.FromSeconds(1));

                    // On iOS, when the image path is not under App.datapath, the user is asked
                    // whether to delete the unedited original.
                    if (Device.RuntimePlatform == "iOS" && !App.imageName.Contains(App.datapath))
                    {
                        string results = await DisplayActionSheet("Your changes have been saved as a new photo, would you like to delete the old, unedited photo from the library?", "Yes", "No");
                        if (results == "Yes")
                        {
                            DependencyService.Get<IManipulateMetadata>().DeletePhoto(App.imageName);
                        }
                    }

                    // Reset the preset and variables
                    App.editingPreset = new Preset();
                    // The shared preset and comment lists are replaced with fresh empty ones, so
                    // the next photo opened from the root page starts clean.
                    App.fullComments = new List<Field>();
                    App.imageVariables = new List<Comment>();
                    App.imageComments = new List<Comment>();

                    await Navigation.PopToRootAsync();   // Go back to the main page
                }
                else if (args == "Failure")
                {
                    // On failure the page stays open with its edits intact. Any message other than
                    // "Success" or "Failure" is ignored.
                    await DisplayAlert(null, "Failed to save " + Path.GetFileName(App.newImageName), "Ok");
                }
            };
        }

        /// <summary>
        /// The rows are rebuilt on every appearance, so comments added in NewCommentPage or a
        /// preset picked in PresetPage show up on return. Handlers are attached here and removed in
        /// OnDisappearing, so returning to this page never stacks duplicate handlers.
        /// </summary>
        protected override void OnAppearing()
        {
            this.stackComments.Children.Clear();
            GC.Collect();
            loadComments();
            buttonSave.Clicked += Save;
            buttonSaveRename.Clicked += SaveAndRename;
            buttonBack.Clicked += Back;
            buttonLoadPreset.Clicked += LoadPreset;
            buttonAdd.Clicked += AddComment;
            buttonSavePreset.Clicked += SavePreset;
            buttonDeleteAll.Clicked += DeleteAll;
            // The subscription lives only while the page is visible, so a save completing after
            // the user has left is not handled here.
            MessagingCenter.Subscribe<string>(this, "SaveMetadata", metadataSaved);

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            buttonSave.Clicked -= Save;
            buttonSaveRename.Clicked -= SaveAndRename;
            buttonBack.Clicked -= Back;
            buttonLoadPreset.Clicked -= LoadPreset;
            buttonAdd.Clicked -= AddComment;
            buttonSavePreset.Clicked -= SavePreset;
            buttonDeleteAll.Clicked -= DeleteAll;
            MessagingCenter.Unsubscribe<string>(this, "SaveMetadata");

            GC.Collect();
            base.OnDisappearing();
        }

        /// <summary>
        /// Rebuilds App.fullComments with the image's own comments first, each with an empty
        /// default. Then it appends each current-preset comment whose name is not already present,
        /// with its default set to the preset value. Example: image Site=A, preset Site=B and
        /// Crew=C gives Site=A (default "") and Crew=C (default C).
        /// </summary>
        private void SetupFullComments()
        {
            App.fullComments = new List<Field>();
            foreach (Comment C in App.imageComments)
            {
                App.fullComments.Add(new Field { FieldName = C.CopyName(), FieldDefault = "", FieldValue = C.CopyValue(), CommentType = C.CopyType() });
            }

            if (App.currentPreset != null)
            {
                // The preset is reloaded from "<datapath>/<name>.xml" only when its name differs
                // from the loaded one, so in-memory edits to the same preset are kept. A missing
                // file yields an empty Preset.
                if (App.currentPreset != App.editingPreset.CopyName())
                {
                    if (File.Exists(App.datapath + "/" + App.currentPreset + ".xml"))
                    {
                        App.editingPreset = PresetHelpers.LoadPreset(App.datapath + "/" + App.currentPreset + ".xml");
                    }
                    else
                    {
                        App.editingPreset = new Preset();
                    }
                }

                if (App.editingPreset.Comments != null)
                {
                    foreach (Comment C in App.editingPreset.Comments)
                    {
                        // Names are matched by exact, case-sensitive string equality.
                        bool ex = false;
                        foreach (Field F in App.fullComments)
                        {
                            if (C.CommentName == F.FieldName)
                                ex = true;
                        }

                        if (!ex)
                        {
                            App.fullComments.Add(new Field { FieldName = C.CopyName(), FieldValue = C.CopyValue(), FieldDefault = C.CopyValue(), CommentType = C.CopyType() });
                        }
                    }
                }
            }
        }

        // Back
        async void Back(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        // Save
        async void Save(object e, EventArgs args)
        {
            // The loading dialog stays up until metadataSaved hides it. Setting newImageName to
            // the current name keeps the photo under its existing name.
            UserDialogs.Instance.ShowLoading("Saving Photo....");

            App.newImageName = App.imageName;
            DependencyService.Get<IManipulateMetadata>().SaveMetadata(App.imageName);
        }

        async void SaveAndRename(object sender, EventArgs args)
        {
            // The prompt's placeholder shows the current file name with its extension.
            var name = await UserDialogs.Instance.PromptAsync("Enter a new name for the photo", okText: "Save", placeholder: Path.GetFileName(App.imageName));
            if (name.Ok)
            {
                // Remove the file name, and add the new one, keep the old path
                string path = App.imageName;
                // Strips the file name but keeps the directory and its trailing separator.
                // Example: "/pics/a.jpg" becomes "/pics/", and entering "trip" then gives
                // "/pics/trip.JPG".
                path = path.Substring(0, path.Length - Path.GetFileName(path).Length);

                // Add the name
                path += name.Text;

                // Add the extension
                if (!name.Text.ToUpper().EndsWith(".JPG") && !name.Text.ToUpper().EndsWith(".JPEG"))
                {
                    // The check ignores case because of ToUpper. "trip.jpeg" is kept as typed,
                    // while "trip.png" becomes "trip.png.JPG".
                    path += ".JPG";
                }

                App.newImageName = path;

                UserDialogs.Instance.ShowLoading("Saving Photo...");

                // The service is still given the original path. The new name travels in
                // App.newImageName, set above.
                DependencyService.Get<IManipulateMetadata>().SaveMetadata(App.imageName);
            }
        }

        // Delete All Comments
        async void DeleteAll(object sender, EventArgs args)
        {
            // Clears currentPreset so loadComments does not merge the preset's comments back in.
            // The shared lists are cleared in place rather than replaced, so anything else holding
            // them sees them empty too.
            bool response = await DisplayAlert(null, "Are you sure you wish to delete all comments?", "Yes", "No");

            if (response)
            {
                App.currentPreset = null;
                if (App.fullComments != null)
                    App.fullComments.Clear();
                if (App.editingPreset != null)
                    if (App.editingPreset.Comments != null)
                        App.editingPreset.Comments.Clear();

                if (App.editingPreset.Comments != null)
                {
                    App.editingPreset.Comments.Clear();
                }

                if (App.imageComments != null)
                {
                    App.imageComments.Clear();
                }

                // Rebuilds the row stack from the now-empty lists, which removes every row.
                loadComments();
            }
        }

        // Load a Preset
        async void LoadPreset(object sender, EventArgs args)
        {
            // PresetPage is opened only when at least one preset exists in memory.
            if (App.presetList == null || App.presetList.Count == 0)
            {
                await DisplayAlert(null, "There are no presets to load", "Ok");
                return;
            }

            await Navigation.PushAsync(new PresetPage(false, true));
        }

        // Save a preset
        async void SavePreset(object sender, EventArgs args)
        {
            // The list is created on demand so that FinalizeSave can add to it.
            if (App.presetList == null)
            {
                App.presetList = new List<Preset>();
            }

            // Preset mode requires at least one comment in the preset, and photo mode requires at
            // least one merged comment. Only preset mode goes on to save anything.
            if (presetOnly)
            {
                if (App.editingPreset.Comments == null || App.editingPreset.Comments.Count == 0)
                {
                    await DisplayAlert(null, "A preset must contain atleast one comment", "Ok");
                    return;
                }
            }

            if (!presetOnly)
            {
                if (App.fullComments == null || App.fullComments.Count == 0)
                {
                    await DisplayAlert(null, "A preset must contain atleast one comment", "Ok");
                    return;
                }
            }

            if (presetOnly)
            {
                // Get the name for the preset.
                if (App.editingPreset.Name == null || App.editingPreset.Name == "")
                {
                    // An empty name is rejected. A cancelled prompt also reaches this check with
                    // whatever text it returns.
                    PromptResult name = await UserDialogs.Instance.PromptAsync("Enter a name for the preset", okText: null, cancelText: null, placeholder: "");
                    if (name.Text == "")
                    {
                        await DisplayAlert(null, "The preset must have a name", "Ok");
                        return;
                    }
                    else
                    {
                        // The name is assigned before the duplicate check. If the user declines to
                        // overwrite, the preset keeps this name, and a later save takes the named
                        // branch below.
                        App.editingPreset.Name = name.Text;
                        for (int i = 0; i < App.presetList.Count; i++)
                        {
                            if (App.editingPreset.Name == App.presetList[i].Name)
                            {
                                var confirm = await DisplayAlert(null, "A preset with the name " + App.editingPreset.Name + " already exists. Overwrite it?", "Yes", "no");
                                if (confirm)
                                {
                                    // The old entry is removed before FinalizeSave adds the new
                                    // one, so the in-memory list keeps one entry per name.
                                    App.presetList.Remove(App.presetList[i]);
                                    FinalizeSave();
                                    return;
                                }
                                return;
                            }
                        }
                        FinalizeSave();
                    }
                }
                else // Default already has a name.
                {
                    // "Modify" replaces a same-named entry without asking, while "Create" asks
                    // before overwriting.
                    if (type == "Modify")    // If this is a modified preset remove it from the list
                    {
                        for (int i = 0; i < App.presetList.Count; i++)
                        {
                            if (App.editingPreset.Name == App.presetList[i].Name)
                            {
                                App.presetList.Remove(App.presetList[i]);
                                FinalizeSave();
                                return;
                            }
                        }
                        FinalizeSave();
                    }
                    else if (type == "Create")   // If this is a new preset, ask to overwrite is it already exists
                    {
                        for (int i = 0; i < App.presetList.Count; i++)
                        {
                            if (App.editingPreset.Name == App.presetList[i].Name)
                            {
                                var confirm = await DisplayAlert(null, "A preset with the name " + App.editingPreset.Name + " already exists. Overwrite it?", "Yes", "No");
                                if (confirm)
                                {
                                    App.presetList.Remove(App.presetList[i]);
                                    FinalizeSave();
                                    return;
                                }
                                return;
                            }
                        }
                        FinalizeSave();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the preset under App.datapath via PresetHelpers. On success it adds the preset to
        /// the in-memory list, removes the topmost page of the navigation stack, and then either
        /// opens VariablePage or pops back. On failure nothing changes and an alert is shown.
        /// </summary>
        async void FinalizeSave()
        {
            bool save = PresetHelpers.SavePreset(App.editingPreset, App.datapath);
            if (save)
            {
                App.presetList.Add(App.editingPreset);   // Add it to the list of presets to save time

                UserDialogs.Instance.Toast("Saved " + App.editingPreset.Name + ".", TimeSpan.FromSeconds(1));

                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1]);
                if (App.moveToVariables)
                {
                    // The saved preset becomes the current one. moveToVariables is reset so this
                    // jump to VariablePage happens only once per request.
                    App.currentPreset = App.editingPreset.Name;
                    App.moveToVariables = false;
                    await Navigation.PushAsync(new VariablePage(), true);
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            else
            {
                await DisplayAlert(null, "Failed to save " + App.editingPreset.Name + ".", "Ok");
            }
        }

        // Add a comment
        async void AddComment(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new NewCommentPage());
        }

        // Load Comments
        void loadComments()
        {
            // In preset mode rows come from App.editingPreset.Comments. Otherwise they come from
            // App.fullComments, then the same preset merge as SetupFullComments runs, so a preset
            // chosen after construction is appended on return. Any exception is written to the
            // console and leaves only the rows built so far. For example, null Comments in preset
            // mode gives an empty stack.
            if (presetOnly)
            {
                try
                {
                    this.stackComments.Children.Clear();
                    foreach (Comment C in App.editingPreset.Comments)
                    {
                        this.stackComments.Children.Add(CreateComment(C.CopyName(), C.CopyValue(), C.CopyType()));
                    }
                    GC.Collect();
                }
                catch (Exception E)
                {
                    Console.WriteLine(E.Message);
                }
            }
            else
            {
                try
                {
                    this.stackComments.Children.Clear();
                    foreach (Field F in App.fullComments)
                    {
                        this.stackComments.Children.Add(CreateComment(F.CopyName(), F.CopyValue(), F.CopyType()));
                    }

                    if (App.currentPreset != null)
                    {
                        // Same reload rule as in SetupFullComments: the preset is reloaded only
                        // when its name changed.
                        if (App.currentPreset != App.editingPreset.CopyName())
                        {
                            if (File.Exists(App.datapath + "/" + App.currentPreset + ".xml"))
                            {
                                App.editingPreset = PresetHelpers.LoadPreset(App.datapath + "/" + App.currentPreset + ".xml");
                            }
                            else
                            {
                                App.editingPreset = new Preset();
                            }
                        }

                        if (App.editingPreset.Comments != null)
                        {
                            foreach (Comment C in App.editingPreset.Comments)
                            {
                                bool ex = false;
                                foreach (Field F in App.fullComments)
                                {
                                    if (C.CommentName == F.FieldName)
                                        ex = true;
                                }

                                if (!ex)
                                {
                                    App.fullComments.Add(new Field { FieldName = C.CopyName(), FieldValue = C.CopyValue(), FieldDefault = C.CopyValue(), CommentType = C.CopyType() });
                                    // The row is added together with its field, so the stack and
                                    // App.fullComments stay in the same order.
                                    this.stackComments.Children.Add(CreateComment(C.CopyName(), C.CopyValue(), C.CopyType()));
                                }
                            }
                        }
                    }
                    GC.Collect();
                }
                catch (Exception E)
                {
                    Console.WriteLine(E.Message);
                }
            }
        }

        // Create comment
        Grid CreateComment(string name, string value, string type)
        {
            // Builds a two-row grid with the name label in row 0 and, in row 1, an inner grid
            // holding the entry with a transparent button on top. FocusEntry and UnfocusEntry find
            // the entry, button and label by these child positions, so reordering the children
            // breaks their casts.
            Grid returnable = new Grid
            {
                Margin = 0,
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.Transparent,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star)} },
            };

            Label l = new Label { Text = name, FontSize = 15, TextColor = Color.White, BackgroundColor = Color.Transparent };
            returnable.Children.Add(l, 0, 0);

            Grid internalGrid;
            // Only the type "Number" gets a numeric-keyboard entry. Every other type, including
            // null, gets the default keyboard.
            if (type == "Number")
            {
                // The entry starts input-transparent, so taps reach the overlay button, and the
                // entry becomes editable only through FocusEntry.
                BorderlessNumberEntry e = new BorderlessNumberEntry
                {
                    Text = value,
                    FontSize = 25,
                    TextColor = Color.Yellow,
                    BackgroundColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = 0,
                    Placeholder = "Tap to enter",
                    PlaceholderColor = Color.LightGray,
                    Keyboard = Keyboard.Numeric,
                    InputTransparent = true
                };

                Button clicker = new Button
                {
                    BackgroundColor = Color.Transparent,
                    Margin = 0,
                    BorderRadius = 0,
                    BorderWidth = 0
                };
                // Tapping the overlay button is the only way to start editing a row.
                clicker.Clicked += FocusEntry;

                // Leaving the entry writes its text back to the shared lists through UnfocusEntry.
                e.Unfocused += UnfocusEntry;
                internalGrid = new Grid
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    Margin = 0,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    BackgroundColor = Color.Black
                };
                internalGrid.Children.Add(e);
                internalGrid.Children.Add(clicker);

                returnable.Children.Add(internalGrid, 0, 1);

                return returnable;
            }
            else
            {
                BorderlessEntry e = new BorderlessEntry
                {
                    Text = value,
                    FontSize = 25,
                    TextColor = Color.Yellow,
                    BackgroundColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = 0,
                    Placeholder = "Tap to enter",
                    PlaceholderColor = Color.LightGray,
                    Keyboard = Keyboard.Default,
                    InputTransparent = true
                };

                Button clicker = new Button
                {
                    BackgroundColor = Color.Transparent,
                    Margin = 0,
                    BorderRadius = 0,
                    BorderWidth = 0
                };
                clicker.Clicked += FocusEntry;


                e.Unfocused += UnfocusEntry;
                internalGrid = new Grid
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    Margin = 0,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    BackgroundColor = Color.Black
                };

                internalGrid.Children.Add(e);
                internalGrid.Children.Add(clicker);

                returnable.Children.Add(internalGrid, 0, 1);

                return returnable;
            }
        }


        /// <summary>
        /// Enlarges the font from 25 to 35, makes the entry editable and the button transparent so
        /// it stops catching taps. It records the text so UnfocusEntry can detect a change.
        /// </summary>
        void FocusEntry(object sender, EventArgs args)
        {
            Button b = (Button)sender;
            Entry e = (Entry)((Grid)b.Parent).Children[0];

            e.FontSize = 35;
            e.InputTransparent = false;
            b.InputTransparent = true;
            e.Placeholder = "";
            e.Focus();
            originalvalue = e.Text;
        }

        /// <summary>
        /// Restores the idle look, then acts only when the text differs from the text recorded at
        /// focus. The row is identified by its label text. Example: changing row "Site" from A to B
        /// sets App.changesMade and updates the first "Site" entry in each matching list.
        /// </summary>
        void UnfocusEntry(object sender, EventArgs args)
        {
            Entry e = (Entry)sender;
            Button b = (Button)((Grid)e.Parent).Children[1];
            Label l = (Label)((Grid)((Grid)e.Parent).Parent).Children[0];

            e.FontSize = 25;
            e.InputTransparent = true;
            b.InputTransparent = false;
            e.Placeholder = "Tap to enter";

            if (e.Text != originalvalue)
            {
                App.changesMade = true;
                // In preset mode only the preset's comment is updated before returning. The image
                // and merged lists are left untouched.
                if (presetOnly && App.editingPreset.Comments != null)
                {
                    for (int i = 0; i < App.editingPreset.Comments.Count; i++)
                    {
                        if (App.editingPreset.Comments[i].CommentName == l.Text)
                        {
                            App.editingPreset.Comments[i].CommentValue = e.Text;
                            break;
                        }
                    }
                    return;
                }
                else
                {
                    if (App.fullComments != null)
                    {
                        if (App.editingPreset.Comments != null)
                        for (int i = 0; i < App.editingPreset.Comments.Count; i++)
                        {
                            if (App.editingPreset.Comments[i].CopyName() == l.Text)
                            {
                                App.editingPreset.Comments[i].CommentValue = e.Text;
                                break;
                            }
                        }

                        // Only the first comment with a matching name is updated in each list, and
                        // any later duplicates keep their old value.
                        for (int i = 0; i < App.imageComments.Count; i++)
                        {
                            if (App.imageComments[i].CopyName() == l.Text)
                            {
                                App.imageComments[i].CommentValue = e.Text;
                                break;
                            }
                        }

                        // Updating FieldValue here keeps App.fullComments in step, so the rows
                        // show the edit when they are next rebuilt.
                        for (int i = 0; i < App.fullComments.Count; i++)
                        {
                            if (App.fullComments[i].CopyName() == l.Text)
                            {
                                App.fullComments[i].FieldValue = e.Text;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
