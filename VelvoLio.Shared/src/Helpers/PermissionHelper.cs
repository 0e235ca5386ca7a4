/*
 * Wraps the cross-platform permissions plugin behind one lazily created shared instance. It checks
 * a single permission, checks and then requests one that is not granted, requests storage, camera
 * and location together, and opens the app's settings page. Every status comes from the plugin,
 * and CheckAndRequestPermission maps any exception to Unknown.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelvoLio.Shared.Helpers
{
    public class PermissionHelper
    {
        private static PermissionHelper instance;

        /// <summary>
        /// The permissions that RequestAllPermissions asks for together.
        /// </summary>
        private List<Permission> _permissionsList = new List<Permission>
        {
            Permission.Storage,
            Permission.Camera,
            Permission.Location
        };

        private PermissionHelper()
        {
        }

        /// <summary>
        /// Created on the first read and returned on every later read.
        /// </summary>
        public static PermissionHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PermissionHelper();
                }
                return instance;
            }
        }

        public async Task<PermissionStatus> CheckPermission(Permission permission)
        {
            var statusPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            return statusPermission;
        }

        public async Task<PermissionStatus> CheckAndRequestPermission(Permission permission)
        {
            try
            {
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                // Both branches request the permission and differ only in what they return. When a
                // rationale is due, the request result is returned as is. Otherwise only Granted
                // is returned, and any other result falls through to the status from the first
                // check; for example, checked Unknown and requested Denied gives Unknown.
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                    {
                        return await RequestPermission(permission);
                    }
                    else
                    {
                        var resultPermission = await RequestPermission(permission);
                        if (resultPermission == PermissionStatus.Granted)
                        {
                            return resultPermission;
                        }
                    }
                }

                return status;
            }
            catch (Exception)
            {
                return PermissionStatus.Unknown;
            }
        }

        private async Task<PermissionStatus> RequestPermission(Permission permission)
        {
            var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
            // If the plugin's result lacks this permission, TryGetValue leaves status at the
            // enum's default value.
            results.TryGetValue(permission, out PermissionStatus status);
            return status;
        }


        private async Task PermissionRequestAlert(string permissionName, string okMessage)
        {
            await Application.Current.MainPage.DisplayAlert("ALERT", permissionName + " permission required", okMessage);
        }

        public void RequestAllPermissions()
        {
            // The task is not awaited, so this returns before the user answers and the resulting
            // statuses are not read.
            var requestedStatus = CrossPermissions.Current.RequestPermissionsAsync(_permissionsList.ToArray());
        }

        public void OpenAppSettings()
        {
            CrossPermissions.Current.OpenAppSettings();
        }
    }
}
