// Stand-in for Plugin.Permissions and Plugin.Settings: the device's user allows or denies a request;
// a granted permission stays granted; settings are kept while the app runs.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Camera, Location, LocationWhenInUse, Storage }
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
        public static IPermissions Current { get; } = new Implementation();

        class Implementation : IPermissions
        {
            readonly HashSet<Permission> granted = new HashSet<Permission>();

            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
                => Task.FromResult(granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Denied);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (Permission permission in permissions)
                {
                    if (!granted.Contains(permission) && Host.Ask("permission: " + permission + " [allow|deny]") == "allow")
                        granted.Add(permission);
                    results[permission] = granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Denied;
                }
                return Task.FromResult(results);
            }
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

        class Implementation : Abstractions.ISettings
        {
            readonly Dictionary<string, bool> values = new Dictionary<string, bool>();

            public bool GetValueOrDefault(string key, bool defaultValue) => values.TryGetValue(key, out bool value) ? value : defaultValue;

            public bool AddOrUpdateValue(string key, bool value)
            {
                values[key] = value;
                return true;
            }
        }
    }
}
