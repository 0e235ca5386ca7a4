using System.IO;
using Android.App;
using Android.Content;
using Android.Locations;
using VelvoLio.Interface;

namespace VelvoLio.Droid
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Whether the phone's GPS location provider is switched on.
        /// </summary>
        public bool IsGpsRunning()
        {
            var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        /// <summary>
        /// Opens the phone's location settings.
        /// </summary>
        public void EnableGPSsetting()
        {
            ((Activity)Xamarin.Forms.Forms.Context).StartActivityForResult(new Intent("android.settings.LOCATION_SOURCE_SETTINGS"), 0);
        }

        /// <summary>
        /// Room for fileSize bytes on the storage root.
        /// </summary>
        public bool IsMemoryAvailable(int fileSize)
        {
            var root = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            Directory.CreateDirectory(root);
            return new Android.OS.StatFs(root).AvailableBytes > fileSize;
        }
    }
}
