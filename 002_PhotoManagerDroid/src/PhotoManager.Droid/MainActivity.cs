/*
 * Hosts the Xamarin.Forms app on Android and handles what the camera and the gallery hand back.
 * OnCreate sets up Forms and the dialog library, stores the screen density and the width in dp on
 * App, then loads the app. A camera result (request 0) stops the GeoTagging sensors and writes the
 * position, bearing and a comment held in App into the shot's EXIF tags. A gallery result (request
 * 1) is turned into a file path. Both reach the pages only as MessagingCenter messages.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Provider;
using Xamarin.Forms;

namespace PhotoManager.Droid
{
    [Activity(Label = "Picture Mapper Mobile", Icon = "@drawable/BELMETOIcon", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Forms must be initialised before LoadApplication creates App, whose pages need it.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            // The dialog library needs this activity to show its dialogs.
            UserDialogs.Init(this);

            App.screenDensity = Resources.DisplayMetrics.Density;
            // Width in dp is pixels over density: 1080 pixels at a density of 2.625 gives about
            // 411.4.
            App.screenWidth = Resources.DisplayMetrics.WidthPixels / App.screenDensity;

            LoadApplication(new App());
        }

        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 0) // the sensors that CameraService started listen until the camera returns, whatever its result
                await GeoTagging.stopListening();
            if (resultCode != Result.Ok)
                return;

            if (requestCode == 0) // the camera wrote the shot where CameraService pointed it
            {
                // Sent with an empty string as the sender, before any tag is written.
                MessagingCenter.Send("", "ImageCreated");

                string path = new Java.IO.File(GetExternalFilesDir(Android.OS.Environment.DirectoryPictures), "TempPictureFile.jpg").AbsolutePath;
                var exif = new ExifInterface(path);
                if (App.gpsEnabled) // without the location permission there is no position
                {
                    exif.SetAttribute(ExifInterface.TagGpsLatitude, GeoTagging.ConvertLat(App.lat));
                    // The sign goes into the Ref tag, so a latitude of -33.9 gives "S".
                    exif.SetAttribute(ExifInterface.TagGpsLatitudeRef, App.lat < 0 ? "S" : "N");
                    exif.SetAttribute(ExifInterface.TagGpsLongitude, GeoTagging.ConvertLng(App.lng));
                    exif.SetAttribute(ExifInterface.TagGpsLongitudeRef, App.lng < 0 ? "W" : "E");
                    exif.SetAttribute(ExifInterface.TagGpsAltitude, GeoTagging.ConvertAlt(App.alt));
                    // In EXIF, "1" marks an altitude below sea level and "0" one at or above it.
                    exif.SetAttribute(ExifInterface.TagGpsAltitudeRef, App.alt < 0 ? "1" : "0");
                }
                // Written even without location permission; "M" marks a bearing measured from
                // magnetic north.
                exif.SetAttribute(ExifInterface.TagGpsDestBearing, GeoTagging.ConvertBrg(App.bearing));
                exif.SetAttribute(ExifInterface.TagGpsDestBearingRef, "M");
                exif.SetAttribute(ExifInterface.TagUserComment, GeoTagging.CompileComment(GeoTagging.ConvertInclination(App.inclination), GeoTagging.ConvertAcc(App.acc)));
                // Saved before the path is published, so whoever reads the file finds the tags.
                exif.SaveAttributes();

                // Same message and shape as a gallery pick: a list holding one path.
                MessagingCenter.Send(new List<string> { path }, "ImageSelected");
            }
            else if (requestCode == 1) // the gallery handed back the picked image's content:// address
            {
                string[] projection = { MediaStore.Images.Media.InterfaceConsts.Data };
                using (var cursor = ContentResolver.Query(data.Data, projection, null, null, null))
                {
                    // -1 when the query gave no cursor, no row or no _data column.
                    int column = cursor != null && cursor.MoveToFirst() ? cursor.GetColumnIndex(projection[0]) : -1;
                    if (column < 0) // a provider that gives no file path, such as a cloud drive's
                        MessagingCenter.Send("Failure", "ReadMetadata");
                    else
                        MessagingCenter.Send(new List<string> { cursor.GetString(column) }, "ImageSelected");
                }
            }
        }

        // Plugin.Permissions finishes a request when it is handed the result.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
