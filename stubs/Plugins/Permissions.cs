// Stand-in for Plugin.Permissions and Plugin.Settings. A request goes to the current activity, which asks
// the device's user; it finishes when the activity hands its OnRequestPermissionsResult to
// PermissionsImplementation.Current. Settings are kept in the device's storage, as shared preferences are.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Camera, Location, LocationWhenInUse, Photos, Storage }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        readonly Dictionary<int, (Permission[] Asked, TaskCompletionSource<Dictionary<Permission, PermissionStatus>> Result)> pending
            = new Dictionary<int, (Permission[], TaskCompletionSource<Dictionary<Permission, PermissionStatus>>)>();
        int lastCode;

        // The Android permission each one stands for.
        internal static string Name(Permission permission)
            => permission == Permission.Storage ? "android.permission.WRITE_EXTERNAL_STORAGE"
                : permission == Permission.Camera ? "android.permission.CAMERA" : "android.permission.ACCESS_FINE_LOCATION";

        static PermissionStatus Status(Android.Content.PM.Permission granted)
            => granted == Android.Content.PM.Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;

        internal static PermissionStatus Status(Permission permission) => Status(Application.Context.CheckSelfPermission(Name(permission)));

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
            // Every permission is asked again here; the plugin answers already granted ones as
            // Granted without asking.
            pending[++lastCode] = (permissions, result);
            ((Activity)Application.Context).RequestPermissions(permissions.Select(Name).ToArray(), lastCode);
            return result.Task;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (!pending.TryGetValue(requestCode, out var request))
                return;
            pending.Remove(requestCode);
            request.Result.SetResult(request.Asked.ToDictionary(p => p, p => Status(grantResults[System.Array.IndexOf(permissions, Name(p))])));
        }
    }
}

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, bool value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static Abstractions.ISettings Current { get; } = new Implementation();

        // A line "key=value" for each value set; the last one counts.
        class Implementation : Abstractions.ISettings
        {
            static string FileName => Path.Combine(Android.Content.Context.Storage, "settings");

            public bool GetValueOrDefault(string key, bool defaultValue)
            {
                string line = File.Exists(FileName) ? File.ReadAllLines(FileName).LastOrDefault(l => l.StartsWith(key + "=")) : null;
                return line == null ? defaultValue : bool.Parse(line.Substring(key.Length + 1));
            }

            public bool AddOrUpdateValue(string key, bool value)
            {
                File.AppendAllLines(FileName, new[] { key + "=" + value });
                return true;
            }
        }
    }
}
