// Stand-in of Plugin.Permissions: the status and the user's answer come from Stubs.Phone.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Stubs;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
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
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            // Any permission gets the storage status here; the plugin checks the one asked.
            return Task.FromResult((PermissionStatus)Enum.Parse(typeof(PermissionStatus), Phone.StoragePermission));
        }

        /// <summary>Android asks for a rationale once a request was refused before.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(Phone.PermissionRequestRefusedBefore && Phone.StoragePermission != "Granted");
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                // No dialog: the scripted answer is applied instead of asking the user.
                Phone.Show("permission request: " + permission + " -> " + Phone.AnswerToPermissionRequest);
                Phone.StoragePermission = Phone.AnswerToPermissionRequest;
                Phone.PermissionRequestRefusedBefore |= Phone.AnswerToPermissionRequest == "Denied";
                results[permission] = (PermissionStatus)Enum.Parse(typeof(PermissionStatus), Phone.StoragePermission);
            }
            return Task.FromResult(results);
        }
    }
}
