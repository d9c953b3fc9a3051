using System;
using Xamarin.Forms;
using Plugin.Geolocator;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Settings;
using Acr.UserDialogs;
using PhotoManager.Views;
using System.Collections.Generic;

namespace PhotoManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : ContentPage
    {
        /// <summary>
        /// Message subscriptions are made once here rather than in OnAppearing, so they stay active
        /// while other pages are pushed on top of this one.
        /// </summary>
        public MainMenu()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            GetLocationPermissions();

            //Remove the navigation bar from the first page
            NavigationPage.SetHasNavigationBar(this, false);

            // Expects at least one element, and args[0] is stored as the image name.
            MessagingCenter.Subscribe<List<string>>(this, "ImageSelected", (args) =>
            {
                //When the user chooses an image, read the metadata of the selected image
                App.imageName = args[0];
                // With currentPreset cleared, the ReadMetadata handler opens PresetPage unless
                // something sets a preset before that message arrives.
                App.currentPreset = null;
                DependencyService.Get<IManipulateMetadata>().ReadMetadata(App.imageName);
            });

            // This loading dialog is hidden by the ReadMetadata handler, or in OnDisappearing.
            MessagingCenter.Subscribe<string>(this, "ImageCreated", (args) =>
            {
                //Show the user a loading screen whilsts the metadata is being read
                UserDialogs.Instance.ShowLoading("Loading image metadata");
            });

            // Any message other than "Success" or "Failure" only hides the loading dialog.
            MessagingCenter.Subscribe<string>(this, "ReadMetadata", async (args) =>
            {
                UserDialogs.Instance.HideLoading();
                if(args == "Success" && App.currentPreset == null)
                {
                    await Navigation.PushAsync(new PresetPage(false,false)); //If there is not a current preset set, display the preset page with no arrow
                }
                else if (args == "Success" && App.currentPreset != null)
                {
                    await Navigation.PushAsync(new VariablePage()); //Otherwise, display the variables page set to the current preset and image
                }
                else if (args == "Failure")
                {
                    await DisplayAlert(null, "Failed to load the selected image", "Ok"); //Show the user an error message if loading fails
                }
            });
        }

        /// <summary>
        /// Runs as fire-and-forget from the constructor, so gpsEnabled is set only after the
        /// permission check or prompt finishes. Code that reads it during startup may still see its
        /// earlier value. On platforms other than Android and iOS, gpsEnabled is not touched.
        /// </summary>
        async void GetLocationPermissions()
        {
            //when the app loads, get permissions to use the current GPS location
            if (Device.RuntimePlatform == "Android")
            {
                var statusLocation = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                if (statusLocation == PermissionStatus.Granted)
                {
                    //permission has already been granted, set the variable to true
                    App.gpsEnabled = true;
                }
                else
                {
                    try
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationWhenInUse }); //request permission to access the users location
                        if (results[Permission.LocationWhenInUse] == PermissionStatus.Granted)
                        {
                            App.gpsEnabled = true; //set the variable to true is permission is granted
                        }
                        else
                        {
                            App.gpsEnabled = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the request throws, gpsEnabled keeps whatever value it had before.
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                var statusLocation = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                if (statusLocation == PermissionStatus.Granted)
                {
                    App.gpsEnabled = true; //if permission is already granted, set the variable to true
                }
                else
                {
                    try
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationWhenInUse });
                        if (results[Permission.LocationWhenInUse] == PermissionStatus.Granted)
                        {
                            App.gpsEnabled = true; //if permission is granted set the variable to true
                        }
                        else
                        {
                            App.gpsEnabled = false;
                        }
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
        
        protected override void OnAppearing() //when the page appears
        {
            buttonTakePhoto.Clicked += TakePhoto; //add event listeners for all the buttons
            buttonPickPhoto.Clicked += PickPhoto;
            buttonManual.Clicked += OpenManual;
            buttonPresets.Clicked += OpenPresets;
            buttonSettings.Clicked += OpenSettings;
            buttonBELMETOIcon.Clicked += OpenWebpage;

            base.OnAppearing();
        }


        protected override void OnDisappearing() //when the page is no longer visible
        {
            UserDialogs.Instance.HideLoading(); //hide the loading screen if the page disappears
            buttonTakePhoto.Clicked -= TakePhoto; //remove all the event listeners so that they can be re-added later
            buttonPickPhoto.Clicked -= PickPhoto;
            buttonManual.Clicked -= OpenManual;
            buttonPresets.Clicked -= OpenPresets;
            buttonSettings.Clicked -= OpenSettings;
            buttonBELMETOIcon.Clicked -= OpenWebpage;

            base.OnDisappearing();
        }

        async void TakePhoto(object sender, EventArgs args)
        {
            // The flag is kept in app settings, so the notice appears once and is not repeated on
            // later launches.
            if (!CrossSettings.Current.GetValueOrDefault("shownWarning", false))
            {
                await DisplayAlert("Notice", "Photo location, inclination and bearing are calculated based on the device position when a photo is selected.", "OK"); //show the user a warning that the photo location is recorded as the device location
                CrossSettings.Current.AddOrUpdateValue("shownWarning", true); //set a value to ensure the user only sees the alert once
            }
            // Android asks for storage access and iOS asks for camera access before opening the
            // camera. On any other platform nothing happens.
            if (Device.RuntimePlatform == "Android")
            {
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (storageStatus == PermissionStatus.Granted) //if storage permission is granted, allow the user to launch their camera app to take a photo
                {
                    DependencyService.Get<ICameraService>().takePhoto();
                }
                else
                {
                    try
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                        // The result for the requested permission is read from the returned
                        // dictionary using the same key that was requested.
                        if (results[Permission.Storage] == PermissionStatus.Granted)
                        {
                            DependencyService.Get<ICameraService>().takePhoto(); //if permission is requested and granted, allow the user to take a photo
                        }
                        else
                        {
                            await DisplayAlert("Error", "This app needs access to your storage to take and save photos", "Cancel"); //alert the user if they deny permission to storage
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (cameraStatus == PermissionStatus.Granted) // if camera permission is granted, allow the user to take a photo
                {
                    DependencyService.Get<ICameraService>().takePhoto();
                }
                else
                {
                    try
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                        if (results[Permission.Camera] == PermissionStatus.Granted)
                        {
                            DependencyService.Get<ICameraService>().takePhoto(); //if permission is granted, allow the user to take a photo
                        }
                        else
                        {
                            await DisplayAlert("Error", "This app needa access to your Camera in order to take a photo.", "Cancel"); //alert the user if the do not enable camera access
                        }
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        async void PickPhoto(object sender, EventArgs args) //when the user wants to pick a photo
        {
            // Android checks storage access and iOS checks photo library access before opening the
            // picker. On any other platform nothing happens.
            if (Device.RuntimePlatform == "Android")
            {
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (storageStatus == PermissionStatus.Granted)
                {
                    DependencyService.Get<ICameraService>().getPhoto(); //if permission is granted, allow the user to pick a photo from the gallery
                }
                else
                {
                    try
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                        if (results[Permission.Storage] == PermissionStatus.Granted)
                        {
                            DependencyService.Get<ICameraService>().getPhoto(); //if permission is granted, allow the user to select a photo
                        }
                        else
                        {
                            await DisplayAlert("Error", "This app needs access to your storage in order to select a photo", "Cancel"); //alert the user that they must enable storage access to select a photo
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                var photosStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
                if (photosStatus == PermissionStatus.Granted)
                {
                    DependencyService.Get<ICameraService>().getPhoto(); //if permission is granted, allow the user to select a photo
                }
                else
                {
                    try
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Photos });
                        if (results[Permission.Photos] == PermissionStatus.Granted)
                        {
                            DependencyService.Get<ICameraService>().getPhoto(); //if permission is granted, allow the user to select a photo
                        }
                        else
                        {
                            await DisplayAlert("Error", "This app needs access to your gallery in order to select a photo", "Cancel"); //alert the user that they must grant permission to select a photo
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        void OpenSettings(object sender, EventArgs args) //opens the settings page
        {
            // The push is not awaited, so the handler returns while navigation is still starting.
            Navigation.PushAsync(new SettingsPage());
        }

        void OpenManual(object sender, EventArgs args) //opens the app manual
        {
            Device.OpenUri(new Uri("http://www.fieldmapping.example/downloads/PictureMapperMobile.pdf"));
        }

        void OpenPresets(object sender, EventArgs args) //opens the preset page with an arrow allowing the user to return
        {
            // The second argument is false here, which is the same value the ReadMetadata handler
            // passes.
            Navigation.PushAsync(new PresetPage(true,false));
        }

        void OpenWebpage(object sender, EventArgs args) //opens the company homepage
        {
            Device.OpenUri(new Uri("http://www.fieldmapping.example"));
        }
    }
}
