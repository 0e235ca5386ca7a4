// Stand-in for Xamarin.Essentials' DeviceDisplay and Battery: the screen flag is kept, the charge level is
// the VELVOLIO_BATTERY setting (0.0 to 1.0, default 1.0).
using System.Globalization;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public static class Battery
    {
        public static double ChargeLevel
        {
            get { return double.Parse(StandInHost.Setting("VELVOLIO_BATTERY", "1.0"), CultureInfo.InvariantCulture); }
        }
    }
}
