// Stand-in for Xamarin.Essentials' Geolocation and Location: the phone is where the VELVOLIO_LOCATION setting
// ("lat,lon") says; unset means location is switched off.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Best
    }

    public enum DistanceUnits
    {
        Miles
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public class Location
    {
        private const double EarthRadiusMiles = 3958.8;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>Great-circle distance (haversine).</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            var toRadians = Math.PI / 180;
            var halfLatitude = Math.Sin((latitudeEnd - latitudeStart) * toRadians / 2);
            var halfLongitude = Math.Sin((longitudeEnd - longitudeStart) * toRadians / 2);
            var a = halfLatitude * halfLatitude
                + Math.Cos(latitudeStart * toRadians) * Math.Cos(latitudeEnd * toRadians) * halfLongitude * halfLongitude;
            return 2 * EarthRadiusMiles * Math.Asin(Math.Sqrt(a));
        }
    }

    public static class Geolocation
    {
        public static async Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return CurrentLocation();
        }

        public static async Task<Location> GetLastKnownLocationAsync()
        {
            return CurrentLocation();
        }

        private static Location CurrentLocation()
        {
            var setting = StandInHost.Setting("VELVOLIO_LOCATION");
            if (setting == null)
            {
                throw new FeatureNotEnabledException("Location services are switched off.");
            }
            var parts = setting.Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}
