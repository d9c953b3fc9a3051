/*
 * Builds the page that creates a new template or edits an existing one, working through the shared
 * App.editingPreset and App.presetList. The two constructors record the original name, colours and
 * comments; Back compares against these to decide whether to ask before leaving. Each time the
 * page appears, Setup copies App.editingPreset into the controls, and the event handlers are
 * attached. The handlers are detached again when the page disappears. CreateOrChange writes the
 * control values into App.editingPreset, checks them, saves through PresetHelpers.SavePreset under
 * App.datapath, and keeps App.presetList in step with the files on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PhotoManager.Services;
using Acr.UserDialogs;

namespace PhotoManager.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewPresetPage : ContentPage
	{
        /// <summary>
        /// Snapshot of the values when the page was built. Back compares against these and restores
        /// them, and CreateOrChange uses originalName to find the stored template.
        /// </summary>
        public string originalName;
        public Color originalBgColor;
        public Color originalTextColor;
        public List<Comment> originalComment;
        /// <summary>
        /// Set to true only by the four-argument constructor. It selects the edit branches in
        /// CreateOrChange and the "Modify" mode of the comment page.
        /// </summary>
        public bool editing;
        /// <summary>
        /// Starts a fresh Preset with an empty name, a light gray background and black text. The
        /// originals match these values, so a page left untouched counts as unchanged.
        /// </summary>
        public NewPresetPage()
        {

            InitializeComponent();

            //Weird offset fix on iOS
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }

            // Clears the shared flag so a change left over from an earlier visit does not trigger
            // the leave prompt.
            App.changesMade = false;
            ButtonCreate.Text = "CREATE TEMPLATE";
            originalName = entryName.Text;
            buttonComments.Text = "Add Comments";
            editing = false;
            titlePreset.Text = "New Template";
            App.editingPreset = new Preset();
            App.editingPreset.Name = "";
            App.editingPreset.BackgroundColor = Color.LightGray;
            App.editingPreset.TextColor = Color.Black;
            // Replaces the value read from the entry at construction with an empty name.
            originalName = "";
            originalBgColor = Color.LightGray;
            originalTextColor = Color.Black;
            originalComment = new List<Comment>();
        }
        /// <summary>
        /// Fills the controls from the given values and records them as originals.
        /// App.editingPreset is not replaced here.
        /// </summary>
        public NewPresetPage(string name, Color backgroundColor, Color textColor, List<Comment> comments)
        {
            InitializeComponent();

            //Weird offset fix on iOS
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }

            App.changesMade = false;
            entryName.Text = name;
            originalName = name;
            titlePreset.Text = "Edit Template";
            originalBgColor = backgroundColor;
            originalTextColor = textColor;
            originalComment = comments;
            ButtonCreate.Text = "CONFIRM CHANGES";
            // The colour buttons show the chosen colours. Their BackgroundColor is what Back
            // compares and what CreateOrChange saves.
            buttonBackgroundColor.BackgroundColor = backgroundColor;
            buttonTextColor.BackgroundColor = textColor;
            buttonComments.Text = "Modify Comments";
            editing = true;
        }
        /// <summary>
        /// Setup runs on every appearance, including a return from a pushed page, so the controls
        /// re-read App.editingPreset. Handlers are added here and removed in OnDisappearing;
        /// without the removal, each return would add another subscription and the handlers would
        /// fire more than once.
        /// </summary>
        protected override void OnAppearing()
		{
			Setup();
            buttonTextColor.Clicked += ChangeTextColor;
            buttonBackgroundColor.Clicked += ChangeBackgroundColor;
			ButtonCreate.Clicked += CreateOrChange;
			buttonName.Clicked += FocusEntry;
			buttonBack.Clicked += Back;
			buttonComments.Clicked += OpenComments;
			entryName.Unfocused += UnfocusEntry;
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			buttonTextColor.Clicked -= ChangeTextColor;
			buttonBackgroundColor.Clicked -= ChangeBackgroundColor;
			ButtonCreate.Clicked -= CreateOrChange;
       	    buttonName.Clicked -= FocusEntry;
			buttonBack.Clicked -= Back;
			buttonComments.Clicked -= OpenComments;
			entryName.Unfocused -= UnfocusEntry;
			base.OnDisappearing();
		}

		/// <summary>
		/// Routes the hardware back button through the same prompt. Returning true stops the
		/// default pop, so only Back decides whether the page closes.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Back(null, null);
			return true;
		}

        private async void Back(object sender, EventArgs args)
        {
            // Compares the original comments with a copy of the current ones, using
            // CommentComparer for element equality. The check is skipped when Comments is null.
            if (App.editingPreset.Comments != null && !originalComment.SequenceEqual(App.editingPreset.CopyComments(), new CommentComparer()))
			{
				App.changesMade = true;
			}
			// Colour changes are detected from the button backgrounds, not from the preset.
			if (originalTextColor != buttonTextColor.BackgroundColor || originalBgColor != buttonBackgroundColor.BackgroundColor)
			{
				App.changesMade = true;
			}
			// The flag may also have been set earlier by UnfocusEntry when the name was changed.
			if (App.changesMade)
			{
				if (await DisplayAlert(null, "Leave without saving changes?", "Leave", "Stay"))
				{
					//Reset Variables if they leave
					App.editingPreset.Name = originalName;
                    App.editingPreset.BackgroundColor = originalBgColor;
                    App.editingPreset.TextColor = originalTextColor;
					await Navigation.PopAsync(true);
				}
			}
			else
			{
                await Navigation.PopAsync(true);
			}
        }  

		/// <summary>
		/// Checks the name and comments first, then takes one of four save paths: edit with the
		/// same name, edit with a new name, new with an existing list, or new with no list.
		/// </summary>
		private async void CreateOrChange(object sender, EventArgs args)
		{
			App.editingPreset.BackgroundColor = buttonBackgroundColor.BackgroundColor;
			App.editingPreset.TextColor = buttonTextColor.BackgroundColor;
			App.editingPreset.Name = entryName.Text;
			if (entryName.Text == "")
			{
				await DisplayAlert(null, "You must enter a name first", "Ok");
			}
			else if (App.editingPreset.Comments == null || App.editingPreset.Comments.Count == 0)
			{
				await DisplayAlert(null, "A template must have one or more comments", "Ok");
			}
			//If editing preset and no name change is made overwrite the file without prompting
			else if (editing && originalName == App.editingPreset.Name)
			{
				Preset originalPreset = new Preset();
				foreach (Preset t in App.presetList)
				{
					if (originalName == t.Name)
					{
						originalPreset = t;
					}
				}
				// SavePreset reports success as a bool. When it fails, the alert shows and the
				// page stays open with App.presetList unchanged.
				if (PresetHelpers.SavePreset(App.editingPreset, App.datapath))
				{
					App.presetList.Remove(originalPreset);
					App.presetList.Add(App.editingPreset);
					UserDialogs.Instance.Toast("Saved " + App.editingPreset.Name + ".", TimeSpan.FromSeconds(1));
					App.editingPreset = new Preset();
				}
				else
				{
					await DisplayAlert(null, "Failed to save " + App.editingPreset.Name + ".", "Ok");
					return;
				}
				GC.Collect();
				await Navigation.PopAsync(true);
			}
			//If editing preset and a name change is made
			else if (editing && originalName != App.editingPreset.Name)
			{
				//Variable originalPreset is defined here so we can delete it at the end
				Preset originalPreset = new Preset();
				// Finds the stored template by its old name so its file, "<datapath>/<name>.xml",
				// can be deleted once the save under the new name succeeds.
				foreach (Preset t in App.presetList)
				{
					if (originalName == t.Name)
					{
						originalPreset = t;
					}
				}
				//Check to see if new name conflicts with existing name
				for (int i = 0; i < App.presetList.Count; i++)
				{
					//If it does ask the user if they want to overwrite it
					if (App.editingPreset.Name == App.presetList[i].Name)
					{
						if (await DisplayAlert(null, "A template with the name " + App.editingPreset.Name + " already exists. Overwrite it?", "Yes", "No"))
						{
							if (PresetHelpers.SavePreset(App.editingPreset, App.datapath))
							{
								FileOperation.deleteFile(App.datapath + "/" + originalPreset.Name + ".xml");
								// The conflicting entry is removed first, then the entry for the
								// old name.
								App.presetList.Remove(App.presetList[i]);
								App.presetList.Remove(originalPreset);
								App.presetList.Add(App.editingPreset);

								UserDialogs.Instance.Toast("Saved " + App.editingPreset.Name + ".", TimeSpan.FromSeconds(1));
								await Navigation.PopAsync(true);
								return;
							}
						}
						return;
					}
				}
				//Write the new file and delete the old one after being moved into the new file
				if (PresetHelpers.SavePreset(App.editingPreset, App.datapath))
				{
                    FileOperation.deleteFile(App.datapath + "/" + originalPreset.Name + ".xml");
					App.presetList.Remove(originalPreset);
					App.presetList.Add(App.editingPreset);

                    UserDialogs.Instance.Toast("Saved " + App.editingPreset.Name + ".", TimeSpan.FromSeconds(1));
					await Navigation.PopAsync(true);
				}
			}
			//If creating a new preset
			else if (App.presetList != null)
			{
				// Same overwrite flow as the rename case, but with no old file to delete.
				for (int i = 0; i < App.presetList.Count; i++)
				{
					//If there is a conflict ask to overwrite
					if (App.editingPreset.Name == App.presetList[i].Name)
					{
						if (await DisplayAlert(null, "A template with the name " + App.editingPreset.Name + " already exists. Overwrite it?", "Yes", "No"))
						{
							//Override previous preset file
							if (PresetHelpers.SavePreset(App.editingPreset, App.datapath))								
							{
								App.presetList.Remove(App.presetList[i]);
								App.presetList.Add(App.editingPreset);
								UserDialogs.Instance.Toast("Saved " + App.editingPreset.Name + ".", TimeSpan.FromSeconds(1));
								// When this flag is set, the saved name becomes App.currentPreset
								// and VariablePage is pushed instead of popping. Clearing the flag
								// makes this happen only once.
								if (App.moveToVariables)
								{
									App.currentPreset = App.editingPreset.Name;
									App.moveToVariables = false;
									await Navigation.PushAsync(new VariablePage(), true);
								}
								else
								{
									await Navigation.PopAsync(true);
								}
								return;
							}
						}
						return;
					}
				}
				//Create new preset file
				if (PresetHelpers.SavePreset(App.editingPreset, App.datapath))
				{					
					App.presetList.Add(App.editingPreset);
					UserDialogs.Instance.Toast("Saved " + App.editingPreset.Name + ".", TimeSpan.FromSeconds(1));
                    if (App.moveToVariables)
					{
						App.currentPreset = App.editingPreset.Name;
						App.moveToVariables = false;
						await Navigation.PushAsync(new VariablePage(), true);
					}
					else
					{
						await Navigation.PopAsync(true);
					}
				}
			}
            //Template list doesn't exist
			else
			{
                //Create new preset file
                App.presetList = new List<Preset>();
				// The list is created empty just before the save, so that Add has a list to work
				// on.
				if (PresetHelpers.SavePreset(App.editingPreset, App.datapath))				
				{			
					App.presetList.Add(App.editingPreset);
					UserDialogs.Instance.Toast("Saved " + App.editingPreset.Name + ".", TimeSpan.FromSeconds(1));
					if (App.moveToVariables)
					{
						App.currentPreset = App.editingPreset.Name;
						App.moveToVariables = false;
						await Navigation.PushAsync(new VariablePage(), true);
					}
					else
					{
						await Navigation.PopAsync(true);
					}
				}
			}
		}

		private async void ChangeBackgroundColor(object sender, EventArgs args)
        {
            // Setup re-reads App.editingPreset when this page reappears after the picker closes.
            await Navigation.PushAsync(new ColorPicker("Background"));
		}

		private async void ChangeTextColor(object sender, EventArgs args)
        {
			await Navigation.PushAsync(new ColorPicker("Text"));
		}

        /// <summary>
        /// The comment page receives a mode word that matches whether a template is being edited.
        /// </summary>
        private async void OpenComments(object sender, EventArgs args)
		{
			if (editing)
			{
				await Navigation.PushAsync(new CommentPage(true, "Modify"));
			}
			else
			{
				await Navigation.PushAsync(new CommentPage(true, "Create"));
			}
		}

		//Display Entry and clear placeholder
		private void FocusEntry(object sender, EventArgs args)
		{
            // Relies on the layout: the Entry is child 0 and the button is child 1 of the same
            // Grid. UnfocusEntry does the reverse lookup, and the two toggle which of the pair
            // takes input.
            var button = (Button)sender;
            var target = (Entry)((Grid)button.Parent).Children[0];
			target.FontSize = 35;
			target.InputTransparent = false;
            button.InputTransparent = true;
            target.Placeholder = "";
            target.Focus();
        }

        //Hide Entry and bring back placeholder
        private void UnfocusEntry(object sender, EventArgs args)
        {
            var target = (Entry)sender;
            var button = (Button)((Grid)target.Parent).Children[1];
			target.FontSize = 25;
			target.InputTransparent = true;
            button.InputTransparent = false;
            target.Placeholder = "Unknown";
            // The name is written to the shared preset on every unfocus, so Setup shows it again
            // after navigation.
            App.editingPreset.Name = entryName.Text;
			// A name that differs from the original sets the flag. Nothing in this handler clears
			// it again.
			if (target.Text != originalName)
			{
				App.changesMade = true;
			}
        }

		//Setup View Colors
        private void Setup()
        {
			// Without a shared preset the controls keep their current values.
			if (App.editingPreset != null)
			{
				buttonBackgroundColor.BackgroundColor = App.editingPreset.BackgroundColor;
				buttonTextColor.BackgroundColor = App.editingPreset.TextColor;
				entryName.Text = App.editingPreset.Name;
			}
		}
	}
}
