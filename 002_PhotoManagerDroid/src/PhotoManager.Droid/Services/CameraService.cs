/*
 * Starts the app's two photo sources on Android and is registered as the ICameraService
 * dependency. takePhoto first starts GeoTagging, so position, bearing and tilt are collected while
 * the picture is taken. It then launches a camera app that writes to TempPictureFile.jpg in the
 * app's external Pictures folder, using request code 0. getPhoto opens a chooser for any image,
 * using request code 1. The distinct request codes let the activity tell a capture result from a
 * pick result.
 */
using System;
using Android.Content;
using Android.Media;
using Android.Provider;
using Android.Support.V4.Content;
using PhotoManager.Droid;
using Xamarin.Forms;
using Uri = Android.Net.Uri;

[assembly: Xamarin.Forms.Dependency(typeof(CameraService))]
namespace PhotoManager.Droid
{
    class CameraService : ICameraService
    {
        public void takePhoto()
        {
            // The task is not awaited, so the camera opens while GPS and sensors are still
            // starting.
            GeoTagging.startListening();
            Android.Content.Intent cameraIntent = new Android.Content.Intent(Android.Provider.MediaStore.ActionImageCapture);
            // If no app can handle image capture, nothing is launched.
            if (cameraIntent.ResolveActivity(Xamarin.Forms.Forms.Context.PackageManager) != null)
            {
                Java.IO.File photoFile = null;
                Uri photoUri;
                try
                {
                    var picturesDir = Xamarin.Forms.Forms.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
                    // The fixed name means each capture overwrites the previous temporary photo.
                    photoFile = new Java.IO.File(picturesDir, "TempPictureFile.jpg");
                    if (photoFile != null)
                    {
                        using (var folder = new Java.IO.File(picturesDir, string.Empty))
                        {
                            if (!folder.Exists() && !folder.Mkdirs())
                                System.Console.WriteLine("Couldn't create directory check write permissions exist");
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                // The camera app receives a content URI from FileProvider instead of a file path.
                // Its authority string must match a provider the app declares.
                photoUri = FileProvider.GetUriForFile(Forms.Context, "com.quadevia.PictureMapperMobile.fileprovider", photoFile);
                cameraIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, photoUri);
                ((Android.App.Activity)Forms.Context).StartActivityForResult(cameraIntent, 0);
            }
        }

        public void getPhoto()
        {
            Android.Content.Intent intent = new Android.Content.Intent();
            intent.SetType("image/*");
            // Passes a "filename" extra along with the pick request.
            intent.PutExtra("filename", "TempPictureFile.JPEG");
            intent.SetAction(Android.Content.Intent.ActionGetContent);
            ((Android.App.Activity)Forms.Context).StartActivityForResult(Intent.CreateChooser(intent, "Select photo"), 1);
        }
    }
}
