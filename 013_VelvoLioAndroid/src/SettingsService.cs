using System.IO;
using Android.App;
using Android.Content;
using VelvoLio.Interface;

namespace VelvoLio.Droid
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// The phone's location switch is taken as on; whether a fix comes is Geolocation's answer.
        /// </summary>
        public bool IsGpsRunning()
        {
            return true;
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
