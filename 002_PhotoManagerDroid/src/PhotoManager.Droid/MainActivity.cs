using System.Collections.Generic;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Xamarin.Forms;

namespace PhotoManager.Droid
{
    [Activity(Label = "Picture Mapper Mobile", Icon = "@drawable/BELMETOIcon", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            UserDialogs.Init(this);

            App.screenDensity = Resources.DisplayMetrics.Density;
            App.screenWidth = Resources.DisplayMetrics.WidthPixels / App.screenDensity;

            LoadApplication(new App());
        }

        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode != Result.Ok)
                return;

            if (requestCode == 0) // the camera wrote the shot where CameraService pointed it
            {
                MessagingCenter.Send("", "ImageCreated");
                await GeoTagging.stopListening();

                string path = new Java.IO.File(GetExternalFilesDir(Android.OS.Environment.DirectoryPictures), "TempPictureFile.jpg").AbsolutePath;
                var exif = new ExifInterface(path);
                exif.SetAttribute(ExifInterface.TagGpsLatitude, GeoTagging.ConvertLat(App.lat));
                exif.SetAttribute(ExifInterface.TagGpsLatitudeRef, App.lat < 0 ? "S" : "N");
                exif.SetAttribute(ExifInterface.TagGpsLongitude, GeoTagging.ConvertLng(App.lng));
                exif.SetAttribute(ExifInterface.TagGpsLongitudeRef, App.lng < 0 ? "W" : "E");
                exif.SetAttribute(ExifInterface.TagGpsAltitude, GeoTagging.ConvertAlt(App.alt));
                exif.SetAttribute(ExifInterface.TagGpsAltitudeRef, App.alt < 0 ? "1" : "0");
                exif.SetAttribute(ExifInterface.TagGpsDestBearing, GeoTagging.ConvertBrg(App.bearing));
                exif.SetAttribute(ExifInterface.TagGpsDestBearingRef, "M");
                exif.SetAttribute(ExifInterface.TagUserComment, GeoTagging.CompileComment(GeoTagging.ConvertInclination(App.inclination), GeoTagging.ConvertAcc(App.acc)));
                exif.SaveAttributes();

                MessagingCenter.Send(new List<string> { path }, "ImageSelected");
            }
            else if (requestCode == 1) // the gallery handed back the picked image
            {
                MessagingCenter.Send(new List<string> { data.Data.Path }, "ImageSelected");
            }
        }
    }
}
