// Stand-in for Android.App, Android.Content, Android.OS, Android.Net, Android.Provider and the support
// FileProvider: activities, intents and the app's storage. The camera and the gallery are the device's:
// the camera copies the JPEG it is given into the EXTRA_OUTPUT file, the gallery hands back the file picked.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Xamarin.Forms.Internals;
using Uri = Android.Net.Uri;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application.Context = this;
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        internal void Launch() => OnCreate(null);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Intent data = null;
            string path = null;
            if (intent.Action == MediaStore.ActionImageCapture)
            {
                path = Host.Ask("camera: the path of the JPEG shot (empty: cancel)");
                if (!string.IsNullOrEmpty(path))
                    System.IO.File.Copy(path, ((Uri)intent.Extras[MediaStore.ExtraOutput]).FilePath, true);
            }
            else if (intent.Action == Intent.ActionChooser)
            {
                path = Host.Ask("gallery: the path of the JPEG picked (empty: cancel)");
                data = new Intent { Data = Uri.FromFile(new Java.IO.File(path ?? "")) };
            }
            OnActivityResult(requestCode, string.IsNullOrEmpty(path) ? Result.Canceled : Result.Ok, data);
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string SensorService = "sensor";

        // The device's storage folder: the app's data folder and its external files live in it.
        internal static string Storage;

        public PackageManager PackageManager { get; } = new PackageManager();
        public Resources Resources { get; } = new Resources();

        public Java.Lang.Object GetSystemService(string name) => name == SensorService ? Android.Hardware.SensorManager.Device : null;

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = new Java.IO.File(System.IO.Path.Combine(Storage, "external", type));
            dir.Mkdirs();
            return dir;
        }
    }

    public class ComponentName : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; private set; }
        public string Type { get; private set; }
        public Uri Data { get; set; }
        internal Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            Extras[name] = value;
            return this;
        }

        // The phone has a camera app for every capture intent.
        public ComponentName ResolveActivity(PackageManager pm) => new ComponentName();

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            return chooser;
        }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object { }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    // The device's screen: 1080 pixels wide at 2.625 pixels a dp.
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; } = 1080;
        public int HeightPixels { get; } = 2160;
        public float Density { get; } = 2.625f;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public interface IParcelable { }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        internal string FilePath;
        string scheme;

        public string Path => scheme == "file" ? FilePath : "/" + System.IO.Path.GetFileName(FilePath);

        public static Uri FromFile(Java.IO.File file) => new Uri { FilePath = file.AbsolutePath, scheme = "file" };

        internal static Uri Content(string authority, Java.IO.File file) => new Uri { FilePath = file.AbsolutePath, scheme = "content://" + authority };

        public override string ToString() => scheme == "file" ? "file://" + FilePath : scheme + Path;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        public static Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Uri.Content(authority, file);
    }
}

namespace Android.Media
{
    public static class MediaScannerConnection
    {
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, object callback)
        {
            foreach (string path in paths)
                Host.Print("media scan: " + path);
        }
    }
}
