/*
 * Four async checks cover the storage, microphone, camera and location permissions, and each
 * follows the same pattern. It reads the current status, asks the user only when that status is
 * not already granted, and reports true only for a granted result. Callers must await these
 * checks, because the request step can show a system prompt.
 */
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace MelneTix.Core.ViewModels.Common
{
    public static class PermissionHelper
    {
        public static async Task<bool> CheckStoragePermissionAsync()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                // RequestPermissionsAsync returns a dictionary keyed by permission, and the index
                // picks out the requested one. For example, Denied on the check followed by
                // Granted from the request yields true.
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage))[Permission.Storage];
            }
            // Any other final status, such as Denied or Unknown, yields false.
            return status == PermissionStatus.Granted;
        }

        public static async Task<bool> CheckAudioPermissionAsync()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Microphone);
            if (status != PermissionStatus.Granted)
            {
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Microphone))[Permission.Microphone];
            }
            return status == PermissionStatus.Granted;
        }

        public static async Task<bool> CheckCameraPermissionAsync()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (status != PermissionStatus.Granted)
            {
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera))[Permission.Camera];
            }
            return status == PermissionStatus.Granted;
        }

        public static async Task<bool> CheckLocationPermissionAsync()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status != PermissionStatus.Granted)
            {
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location))[Permission.Location];
            }
            return status == PermissionStatus.Granted;
        }
    }
}
