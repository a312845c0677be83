// Stand-in for the Plugin.Permissions package: the phone's permission prompts.
// Only what the app calls: CrossPermissions.Current.CheckPermissionStatusAsync(Permission) and
// RequestPermissionsAsync(params Permission[]).
//
// Settings:
//   PHONE_PERMISSIONS (environment variable) - "denied" makes every permission Denied; anything
//     else, or unset, grants every permission. Read on each call.
//   CrossPermissions.StatusOverride (static PermissionStatus?, for tests) - when set, every
//     permission answers this status; null goes back to the variable.
//   CrossPermissions.Current (static, settable) - replace the whole implementation.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Camera,
        Contacts,
        Location,
        LocationAlways,
        LocationWhenInUse,
        Microphone,
        Phone,
        Photos,
        Sensors,
        Sms,
        Speech,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public static class CrossPermissions
    {
        private static IPermissions _current;

        /// <summary>When not null, the status every permission answers regardless of PHONE_PERMISSIONS.</summary>
        public static PermissionStatus? StatusOverride { get; set; }


        public static IPermissions Current
        {
            get => _current ?? (_current = new SettingPermissions());
            set => _current = value;
        }
    }

    internal sealed class SettingPermissions : IPermissions
    {
        private static PermissionStatus Status()
        {
            if (CrossPermissions.StatusOverride.HasValue) return CrossPermissions.StatusOverride.Value;
            var value = (Environment.GetEnvironmentVariable("PHONE_PERMISSIONS") ?? "").Trim();
            return value.Equals("denied", StringComparison.OrdinalIgnoreCase)
                ? PermissionStatus.Denied
                : PermissionStatus.Granted;
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            => Task.FromResult(Status());

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var status = Status();
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions ?? new Permission[0]) results[permission] = status;
            return Task.FromResult(results);
        }
    }
}
