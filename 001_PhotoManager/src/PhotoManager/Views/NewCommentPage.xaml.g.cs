using Xamarin.Forms;

[assembly:global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("PhotoManager.Views.NewCommentPage.xaml", "Views/NewCommentPage.xaml", typeof(global::PhotoManager.NewCommentPage))]

namespace PhotoManager {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\NewCommentPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class NewCommentPage : global::Xamarin.Forms.ContentPage {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Button buttonBack;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::PhotoManager.BorderlessEntry entryName;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Button buttonName;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::PhotoManager.BorderlessEntry entryValue;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Button buttonValue;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Label labelType;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Button buttonType;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Button buttonConfirm;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.Picker pickerType;
        
        public NewCommentPage() {
            this.InitializeComponent();
            if (global::Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
				this.Padding = new global::Xamarin.Forms.Thickness(0, 20, 0, 0);
            }

			this.pickerType.Items.Clear();
			this.pickerType.Items.Add("Text");
			this.pickerType.Items.Add("Number");
        }
        
        protected override void OnAppearing()
        {
			this.buttonName.Clicked += FocusEntry;
			this.buttonValue.Clicked += FocusEntry;
			this.entryName.Unfocused += UnfocusEntry;
			this.entryValue.Unfocused += UnfocusEntry;
			this.buttonConfirm.Clicked += SaveComment;
			this.buttonBack.Clicked += Back;
			this.buttonType.Clicked += FocusType;
			this.pickerType.SelectedIndexChanged += PickerTypeSelectedIndexChanged;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            this.buttonName.Clicked -= FocusEntry;
            this.buttonValue.Clicked -= FocusEntry;
            this.entryName.Unfocused -= UnfocusEntry;
            this.entryValue.Unfocused -= UnfocusEntry;
            this.buttonConfirm.Clicked -= SaveComment;
            this.buttonBack.Clicked -= Back;
            this.buttonType.Clicked -= FocusType;
            this.pickerType.SelectedIndexChanged -= PickerTypeSelectedIndexChanged;
            base.OnDisappearing();
        }

        async void Back(object sender, System.EventArgs args)
        {
            await this.Navigation.PopAsync(true);
        }

		void FocusEntry(object sender, System.EventArgs args)
		{
			var b = (Xamarin.Forms.Button)sender;
			var e = (Xamarin.Forms.Entry)((Xamarin.Forms.Grid)b.Parent).Children[0];
			e.FontSize = 35;
			e.InputTransparent = false;
			b.InputTransparent = true;
			e.Placeholder = "";
			e.Focus();
		}

		void FocusType(object sender, System.EventArgs args)
		{			
			this.pickerType.Focus();
		}

		void PickerTypeSelectedIndexChanged(object sender, System.EventArgs args)
		{
			if (this.pickerType.SelectedIndex != -1)
			{
				if (this.pickerType.SelectedIndex == 0)
				{
					labelType.Text = "Text";
				}
				else if (this.pickerType.SelectedIndex == 1)
				{
					labelType.Text = "Number";
				}
				else
				{
					labelType.Text = "Text";
				}
			}
		}

		void UnfocusEntry(object sender, System.EventArgs args)
		{
			var e = (Xamarin.Forms.Entry)sender;
			var b = (Xamarin.Forms.Button)((Xamarin.Forms.Grid)e.Parent).Children[1];
			e.FontSize = 25;
			e.InputTransparent = true;
			b.InputTransparent = false;
			e.Placeholder = "Tap to enter";
		}

		async void SaveComment(object sender, System.EventArgs args)
		{
			this.entryName.Text = this.entryName.Text ?? "";
			if (this.entryName.Text.Contains(",") || this.entryName.Text.Contains("\\") || this.entryName.Text.Contains("/") || this.entryName.Text.Contains("."))
			{
				await this.DisplayAlert("Notice", "The chosen name contains an unsupported character: ',', '.', '\\' or '/'. This character has been removed", "OK");
				this.entryName.Text = this.entryName.Text.Replace(",", "").Replace("\\", "").Replace("/", "").Replace(".", "");
			}

			if (this.labelType.Text == "Text")
			{
				if (App.editingPreset != null)
				{
					if (App.editingPreset.Comments != null)
					{
						App.editingPreset.Comments.Add(new Comment() { CommentName = this.entryName.Text, CommentValue = this.entryValue.Text, CommentType = "Text" });
						App.fullComments.Add(new Field() { FieldName = this.entryName.Text, FieldDefault = this.entryValue.Text, FieldValue = this.entryValue.Text, CommentType = "Text" });
					}
					else
					{
						App.editingPreset.Comments = new System.Collections.Generic.List<Comment>();
						App.editingPreset.Comments.Add(new Comment() { CommentName = this.entryName.Text, CommentValue = this.entryValue.Text, CommentType = "Text" });
						if (App.fullComments == null)
						{
							App.fullComments = new System.Collections.Generic.List<Field>();
						}
						App.fullComments.Add(new Field() { FieldName = this.entryName.Text, FieldDefault = this.entryValue.Text, FieldValue = this.entryValue.Text, CommentType = "Text" });
					}
					await this.Navigation.PopAsync(true);
				}
			}
			else
			{
				double result;
				bool isDouble = double.TryParse(this.entryValue.Text, out result);

				if (isDouble)
				{
					if (App.editingPreset != null)
					{
						if (App.editingPreset.Comments != null)
						{
							App.editingPreset.Comments.Add(new Comment() { CommentName = this.entryName.Text, CommentValue = this.entryValue.Text, CommentType = "Number" });
							App.fullComments.Add(new Field() { FieldName = this.entryName.Text, FieldDefault = this.entryValue.Text, FieldValue = this.entryValue.Text, CommentType = "Number" });
						}
						else
						{
							App.editingPreset.Comments = new System.Collections.Generic.List<Comment>();
							App.editingPreset.Comments.Add(new Comment() { CommentName = this.entryName.Text, CommentValue = this.entryValue.Text, CommentType = "Number" });
							if (App.fullComments == null)
							{
								App.fullComments = new System.Collections.Generic.List<Field>();
							}
							App.fullComments.Add(new Field() { FieldName = this.entryName.Text, FieldDefault = this.entryValue.Text, FieldValue = this.entryValue.Text, CommentType = "Number" });
						}
						await this.Navigation.PopAsync(true);
					}
				}
				else
				{
					await this.DisplayAlert("Error", "Value must be a number", "Ok");
				}
			}
		}


        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent() {
            if (Xamarin.Forms.Internals.ResourceLoader.ResourceProvider != null && global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider("PhotoManager.Views.NewCommentPage.xaml") != null) {
                this.__InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                this.__InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.RowDefinition row_def0 = new global::Xamarin.Forms.RowDefinition();
            global::Xamarin.Forms.RowDefinition row_def1 = new global::Xamarin.Forms.RowDefinition();
            global::Xamarin.Forms.RowDefinition row_def2 = new global::Xamarin.Forms.RowDefinition();
            global::Xamarin.Forms.RowDefinition row_def3 = new global::Xamarin.Forms.RowDefinition();
            global::Xamarin.Forms.RowDefinition row_def4 = new global::Xamarin.Forms.RowDefinition();
            global::Xamarin.Forms.RowDefinition row_def5 = new global::Xamarin.Forms.RowDefinition();
            global::Xamarin.Forms.BoxView boxView0 = new global::Xamarin.Forms.BoxView();
            global::Xamarin.Forms.BoxView boxView1 = new global::Xamarin.Forms.BoxView();
            global::Xamarin.Forms.ColumnDefinition column_def0 = new global::Xamarin.Forms.ColumnDefinition();
            global::Xamarin.Forms.ColumnDefinition column_def1 = new global::Xamarin.Forms.ColumnDefinition();
            global::Xamarin.Forms.ColumnDefinition column_def2 = new global::Xamarin.Forms.ColumnDefinition();
            global::Xamarin.Forms.Button buttonBack = new global::Xamarin.Forms.Button();
            global::Xamarin.Forms.Button button0 = new global::Xamarin.Forms.Button();
            global::Xamarin.Forms.Label label0 = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.Grid grid0 = new global::Xamarin.Forms.Grid();
            global::Xamarin.Forms.Grid grid1 = new global::Xamarin.Forms.Grid();
            global::Xamarin.Forms.Label label1 = new global::Xamarin.Forms.Label();
            global::PhotoManager.BorderlessEntry entryName = new global::PhotoManager.BorderlessEntry();
            global::Xamarin.Forms.Button buttonName = new global::Xamarin.Forms.Button();
            global::Xamarin.Forms.Grid grid2 = new global::Xamarin.Forms.Grid();
            global::Xamarin.Forms.Label label2 = new global::Xamarin.Forms.Label();
            global::PhotoManager.BorderlessEntry entryValue = new global::PhotoManager.BorderlessEntry();
            global::Xamarin.Forms.Button buttonValue = new global::Xamarin.Forms.Button();
            global::Xamarin.Forms.Grid grid3 = new global::Xamarin.Forms.Grid();
            global::Xamarin.Forms.Label label3 = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.Label labelType = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.Button buttonType = new global::Xamarin.Forms.Button();
            global::Xamarin.Forms.Grid grid4 = new global::Xamarin.Forms.Grid();
            global::Xamarin.Forms.StackLayout stackLayout0 = new global::Xamarin.Forms.StackLayout();
            global::Xamarin.Forms.Grid grid5 = new global::Xamarin.Forms.Grid();
            global::Xamarin.Forms.Button buttonConfirm = new global::Xamarin.Forms.Button();
            global::Xamarin.Forms.Picker pickerType = new global::Xamarin.Forms.Picker();
            global::Xamarin.Forms.Grid grid6 = new global::Xamarin.Forms.Grid();
            global::PhotoManager.NewCommentPage __resourcesHost = this;
            global::Xamarin.Forms.Internals.NameScope __nameScope = new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(__resourcesHost, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid6, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(row_def0, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(row_def1, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(row_def2, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid1, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(row_def3, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(row_def4, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(row_def5, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(boxView0, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(boxView1, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid0, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(column_def0, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(column_def1, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(column_def2, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(buttonBack, __nameScope);
            __nameScope.RegisterName("buttonBack", buttonBack);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(button0, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(label0, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid5, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(stackLayout0, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(label1, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid2, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(entryName, __nameScope);
            __nameScope.RegisterName("entryName", entryName);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(buttonName, __nameScope);
            __nameScope.RegisterName("buttonName", buttonName);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(label2, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid3, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(entryValue, __nameScope);
            __nameScope.RegisterName("entryValue", entryValue);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(buttonValue, __nameScope);
            __nameScope.RegisterName("buttonValue", buttonValue);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(label3, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(grid4, __nameScope);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(labelType, __nameScope);
            __nameScope.RegisterName("labelType", labelType);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(buttonType, __nameScope);
            __nameScope.RegisterName("buttonType", buttonType);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(buttonConfirm, __nameScope);
            __nameScope.RegisterName("buttonConfirm", buttonConfirm);
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(pickerType, __nameScope);
            __nameScope.RegisterName("pickerType", pickerType);
            this.buttonBack = buttonBack;
            this.entryName = entryName;
            this.buttonName = buttonName;
            this.entryValue = entryValue;
            this.buttonValue = buttonValue;
            this.labelType = labelType;
            this.buttonType = buttonType;
            this.buttonConfirm = buttonConfirm;
            this.pickerType = pickerType;
            __resourcesHost.SetValue(global::Xamarin.Forms.NavigationPage.HasNavigationBarProperty, false);
            grid6.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
            grid6.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
            grid6.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Gray);
            row_def0.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString(".1*"));
            grid6.RowDefinitions.Add(row_def0);
            row_def1.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString(".9*"));
            grid6.RowDefinitions.Add(row_def1);
            row_def2.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
            grid6.RowDefinitions.Add(row_def2);
            grid1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            grid1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
            grid1.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
            grid1.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
            grid1.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.94117647409439087d, 0.94117647409439087d, 0.94117647409439087d, 1d));
            row_def3.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2"));
            grid1.RowDefinitions.Add(row_def3);
            row_def4.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
            grid1.RowDefinitions.Add(row_def4);
            row_def5.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2"));
            grid1.RowDefinitions.Add(row_def5);
            boxView0.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            boxView0.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0d, 1d, 0d, 1d));
            grid1.Children.Add(boxView0);
            boxView1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
            boxView1.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0d, 1d, 0d, 1d));
            grid1.Children.Add(boxView1);
            grid0.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            grid0.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.94117647409439087d, 0.94117647409439087d, 0.94117647409439087d, 1d));
            column_def0.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString(".2*"));
            grid0.ColumnDefinitions.Add(column_def0);
            column_def1.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString(".6*"));
            grid0.ColumnDefinitions.Add(column_def1);
            column_def2.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString(".2*"));
            grid0.ColumnDefinitions.Add(column_def2);
            buttonBack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
            buttonBack.SetValue(global::Xamarin.Forms.Button.ImageProperty, new global::Xamarin.Forms.FileImageSource {
                File = "Back.png"
            }
            );
            buttonBack.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            buttonBack.SetValue(global::Xamarin.Forms.Button.BorderRadiusProperty, 0);
            buttonBack.SetValue(global::Xamarin.Forms.Button.BorderColorProperty, global::Xamarin.Forms.Color.Transparent);
            buttonBack.SetValue(global::Xamarin.Forms.Button.BorderWidthProperty, 0d);
            grid0.Children.Add(buttonBack);
            button0.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
            button0.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            button0.SetValue(global::Xamarin.Forms.Button.BorderRadiusProperty, 0);
            button0.SetValue(global::Xamarin.Forms.Button.BorderColorProperty, global::Xamarin.Forms.Color.Transparent);
            button0.SetValue(global::Xamarin.Forms.Button.BorderWidthProperty, 0d);
            grid0.Children.Add(button0);
            label0.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
            label0.SetValue(global::Xamarin.Forms.Label.TextProperty, "New Comment");
            label0.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("25"));
            label0.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            label0.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
            label0.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            label0.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            grid0.Children.Add(label0);
            grid1.Children.Add(grid0);
            grid6.Children.Add(grid1);
            grid5.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            grid5.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
            grid5.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
            grid5.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
            grid5.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Gray);
            stackLayout0.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 2d);
            stackLayout0.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(20, 10, 20, 10));
            label1.SetValue(global::Xamarin.Forms.Label.TextProperty, "Name");
            label1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("15"));
            label1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.White);
            label1.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            stackLayout0.Children.Add(label1);
            grid2.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
            grid2.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
            grid2.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(5, 0, 5, 0));
            grid2.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            grid2.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Black);
            entryName.SetValue(global::Xamarin.Forms.Entry.PlaceholderProperty, "Tap to enter");
            entryName.SetValue(global::Xamarin.Forms.Entry.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("25"));
            entryName.SetValue(global::Xamarin.Forms.Entry.PlaceholderColorProperty, global::Xamarin.Forms.Color.LightGray);
            entryName.SetValue(global::Xamarin.Forms.Entry.TextColorProperty, global::Xamarin.Forms.Color.Yellow);
            entryName.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Black);
            entryName.SetValue(global::Xamarin.Forms.VisualElement.InputTransparentProperty, true);
            entryName.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            entryName.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            grid2.Children.Add(entryName);
            buttonName.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            buttonName.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            buttonName.SetValue(global::Xamarin.Forms.Button.BorderRadiusProperty, 0);
            buttonName.SetValue(global::Xamarin.Forms.Button.BorderWidthProperty, 0d);
            grid2.Children.Add(buttonName);
            stackLayout0.Children.Add(grid2);
            label2.SetValue(global::Xamarin.Forms.Label.TextProperty, "Default Value");
            label2.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("15"));
            label2.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.White);
            label2.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            stackLayout0.Children.Add(label2);
            grid3.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
            grid3.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
            grid3.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(5, 0, 5, 0));
            grid3.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            grid3.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Black);
            entryValue.SetValue(global::Xamarin.Forms.Entry.PlaceholderProperty, "Tap to enter");
            entryValue.SetValue(global::Xamarin.Forms.Entry.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("25"));
            entryValue.SetValue(global::Xamarin.Forms.Entry.PlaceholderColorProperty, global::Xamarin.Forms.Color.LightGray);
            entryValue.SetValue(global::Xamarin.Forms.Entry.TextColorProperty, global::Xamarin.Forms.Color.Yellow);
            entryValue.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Black);
            entryValue.SetValue(global::Xamarin.Forms.VisualElement.InputTransparentProperty, true);
            entryValue.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            entryValue.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            grid3.Children.Add(entryValue);
            buttonValue.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            buttonValue.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            buttonValue.SetValue(global::Xamarin.Forms.Button.BorderRadiusProperty, 0);
            buttonValue.SetValue(global::Xamarin.Forms.Button.BorderWidthProperty, 0d);
            grid3.Children.Add(buttonValue);
            stackLayout0.Children.Add(grid3);
            label3.SetValue(global::Xamarin.Forms.Label.TextProperty, "Type");
            label3.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("15"));
            label3.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.White);
            label3.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            stackLayout0.Children.Add(label3);
            grid4.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
            grid4.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
            grid4.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(5, 0, 5, 0));
            grid4.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            grid4.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Black);
            labelType.SetValue(global::Xamarin.Forms.Label.TextProperty, "Text");
            labelType.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("25"));
            labelType.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Yellow);
            labelType.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Black);
            labelType.SetValue(global::Xamarin.Forms.VisualElement.InputTransparentProperty, true);
            labelType.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            labelType.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            grid4.Children.Add(labelType);
            buttonType.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
            buttonType.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
            buttonType.SetValue(global::Xamarin.Forms.Button.BorderRadiusProperty, 0);
            buttonType.SetValue(global::Xamarin.Forms.Button.BorderWidthProperty, 0d);
            grid4.Children.Add(buttonType);
            stackLayout0.Children.Add(grid4);
            grid5.Children.Add(stackLayout0);
            grid6.Children.Add(grid5);
            buttonConfirm.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
            buttonConfirm.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            buttonConfirm.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            buttonConfirm.SetValue(global::Xamarin.Forms.Button.TextProperty, " CONFIRM ");
            buttonConfirm.SetValue(global::Xamarin.Forms.Button.TextColorProperty, global::Xamarin.Forms.Color.White);
            buttonConfirm.SetValue(global::Xamarin.Forms.Button.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("20"));
            buttonConfirm.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.DimGray);
            buttonConfirm.SetValue(global::Xamarin.Forms.Button.BorderRadiusProperty, 4);
            buttonConfirm.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(-5, -6, 0, -5));
            buttonConfirm.SetValue(global::Xamarin.Forms.Button.BorderWidthProperty, 0d);
            grid6.Children.Add(buttonConfirm);
            pickerType.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, false);
            pickerType.SetValue(global::Xamarin.Forms.Picker.TitleProperty, "Select a type");
            grid6.Children.Add(pickerType);
            __resourcesHost.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, grid6);
        }
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::PhotoManager.NewCommentPage));
            this.buttonBack = this.FindByName<global::Xamarin.Forms.Button>("buttonBack");
            this.entryName = this.FindByName<global::PhotoManager.BorderlessEntry>("entryName");
            this.buttonName = this.FindByName<global::Xamarin.Forms.Button>("buttonName");
            this.entryValue = this.FindByName<global::PhotoManager.BorderlessEntry>("entryValue");
            this.buttonValue = this.FindByName<global::Xamarin.Forms.Button>("buttonValue");
            this.labelType = this.FindByName<global::Xamarin.Forms.Label>("labelType");
            this.buttonType = this.FindByName<global::Xamarin.Forms.Button>("buttonType");
            this.buttonConfirm = this.FindByName<global::Xamarin.Forms.Button>("buttonConfirm");
            this.pickerType = this.FindByName<global::Xamarin.Forms.Picker>("pickerType");
        }
    }
}
