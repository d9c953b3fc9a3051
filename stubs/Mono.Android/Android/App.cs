// Stand-in for Android.App, Android.Content, Android.OS, Android.Net, Android.Provider and the support
// FileProvider: activities, intents, permissions, the media store and the app's storage. The camera and the
// gallery are the device's: the camera copies the JPEG it is given into the EXTRA_OUTPUT file, the gallery
// hands back a content:// address of the file picked. Granted permissions are kept in the device's storage.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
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
            // Sets Application.Context to the activity, where in Android Application.Context is
            // the application's own context.
            Application.Context = this;
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        internal void Launch() => OnCreate(null);

        // The system asks the user for each permission not granted yet and hands the answers to the activity.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            foreach (string permission in permissions)
                if (CheckSelfPermission(permission) != Permission.Granted && Host.Ask("permission: " + permission + " [allow|deny]") == "allow")
                    System.IO.File.AppendAllLines(Granted, new[] { permission });
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckSelfPermission).ToArray());
        }

        /// <summary>
        /// Calls OnActivityResult before returning, unlike Android, which delivers the result after
        /// the started activity finishes.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Intent data = null;
            string path = null;
            if (intent.Action == MediaStore.ActionImageCapture)
            {
                path = Host.Ask("camera: the path of the JPEG shot (empty: cancel)");
                if (System.IO.File.Exists(path))
                    System.IO.File.Copy(path, ((Uri)intent.Extras[MediaStore.ExtraOutput]).FilePath, true);
                else if (!string.IsNullOrEmpty(path))
                {
                    Host.Print("camera: no such file, cancelled: " + path);
                    path = null;
                }
            }
            else if (intent.Action == Intent.ActionChooser)
            {
                path = Host.Ask("gallery: the path of the JPEG picked (empty: cancel; a content:// address: another provider's document)");
                if (!string.IsNullOrEmpty(path))
                    data = new Intent { Data = path.StartsWith("content://") ? new Uri { Address = path } : ContentResolver.Add(path) };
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
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        // The permissions the user granted, a line each.
        internal static string Granted => System.IO.Path.Combine(Storage, "granted-permissions");

        public Permission CheckSelfPermission(string permission)
            => System.IO.File.Exists(Granted) && System.IO.File.ReadAllLines(Granted).Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Any name but the sensor service gives null here, while Android serves its other system
        /// services too.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == SensorService ? Android.Hardware.SensorManager.Device : null;

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = new Java.IO.File(System.IO.Path.Combine(Storage, "external", type));
            dir.Mkdirs();
            return dir;
        }
    }

    public class ComponentName : Java.Lang.Object { }

    // The media store: each image the gallery hands over gets a content://media/external/images/media/N
    // address, and a query on it answers the file's path in the _data column. Another provider's document
    // (a cloud drive's) answers a row with no _data column.
    public class ContentResolver : Java.Lang.Object
    {
        static readonly List<string> images = new List<string>();

        internal static Uri Add(string path)
        {
            images.Add(path);
            return new Uri { Address = "content://media/external/images/media/" + images.Count };
        }

        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (!uri.Address.StartsWith("content://media/external/images/media/"))
                return new Cursor(new string[0], new string[0]);
            string path = images[int.Parse(uri.Address.Substring(uri.Address.LastIndexOf('/') + 1)) - 1];
            return new Cursor(projection, projection.Select(column => column == MediaStore.Images.Media.InterfaceConsts.Data ? path : null).ToArray());
        }

        class Cursor : Java.Lang.Object, ICursor
        {
            readonly string[] columns, row;
            bool onRow;
            public Cursor(string[] columns, string[] row) { this.columns = columns; this.row = row; }
            public bool MoveToFirst() => onRow = true;
            public int GetColumnIndex(string columnName) => System.Array.IndexOf(columns, columnName);
            public string GetString(int columnIndex) => onRow && columnIndex >= 0 ? row[columnIndex] : throw new InvalidOperationException("Couldn't read row " + (onRow ? 0 : -1) + ", col " + columnIndex);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; private set; }
        public Uri Data { get; set; }
        internal Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        // The gallery hands back images only.
        public Intent SetType(string type) => this;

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

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
    }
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
        internal string Address;
        internal string FilePath; // the file a FileProvider address gives access to
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static class InterfaceConsts
                {
                    public const string Data = "_data";
                }
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// No check of the authority or the file's folder here, unlike FileProvider, which throws
        /// IllegalArgumentException for a file outside its configured paths.
        /// </summary>
        public static Uri GetUriForFile(Context context, string authority, Java.IO.File file)
            => new Uri { Address = "content://" + authority + "/" + System.IO.Path.GetFileName(file.AbsolutePath), FilePath = file.AbsolutePath };
    }
}

namespace Android.Media
{
    public static class MediaScannerConnection
    {
        /// <summary>
        /// Only prints the paths; Android's scanner adds each file to the media store and calls the
        /// callback, which is ignored here.
        /// </summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, object callback)
        {
            foreach (string path in paths)
                Host.Print("media scan: " + path);
        }
    }
}
