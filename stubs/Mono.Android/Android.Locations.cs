// Stand-in for Android.Locations.LocationManager: the GPS provider is on while the VELVOLIO_LOCATION setting is set.
namespace Android.Locations
{
    public sealed class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal LocationManager()
        {
        }

        public bool IsProviderEnabled(string provider)
        {
            return provider == GpsProvider && !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("VELVOLIO_LOCATION"));
        }
    }
}
