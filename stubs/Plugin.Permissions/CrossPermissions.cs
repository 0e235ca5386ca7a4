// Stand-in for Plugin.Permissions' CrossPermissions: a phone where the user allowed every permission asked.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Platform.Android;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        private static IPermissions instance;

        public static IPermissions Current
        {
            get
            {
                if (instance == null)
                {
                    instance = new PermissionsImplementation();
                }
                return instance;
            }
        }
    }

    internal class PermissionsImplementation : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        /// <summary>The user never refused, so there is nothing to explain.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                results[permission] = PermissionStatus.Granted;
            }
            return Task.FromResult(results);
        }

        public bool OpenAppSettings()
        {
            StandInHost.Print("app settings opened");
            return true;
        }
    }
}
