using System;
using System.Globalization;
using System.Threading.Tasks;
using VelvoLio.Shared.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelvoLio.Shared.Converters
{
    /// <summary>
    /// Location difference converter.
    /// </summary>
    public class LocationDifferenceConverter : IValueConverter
    {
        /// <summary>
        /// The _unknown location text.
        /// </summary>
        private const string _unknownMiles = "Unknown miles ";

        /// <summary>
        /// Gets or sets the current location.
        /// </summary>
        /// <value>The current location.</value>
        private string _currentLocation { get; set; }

        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // An empty value or the literal "Unknown Location" placeholder is shown as unknown
                // without trying a lookup.
                if (string.IsNullOrEmpty(value.ToString()) || value.ToString() == "Unknown Location")
                {
                    return _unknownMiles;
                }
                string distance = GetDistanceDifffromCurrentLocation(value.ToString(), DistanceUnits.Miles);
                if (distance != null)
                {
                    return distance + " miles ";
                }
                else { return _unknownMiles; }

            }
            return _unknownMiles;
        }

        /// <summary>
        /// Converts the value back.
        /// </summary>
        /// <returns>The back.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Gets the distance difffrom current location.
        /// </summary>
        /// <returns>The distance difffrom current location.</returns>
        /// <param name="siteLocation">Site location.</param>
        /// <param name="unit">Unit.</param>
        private string GetDistanceDifffromCurrentLocation(string siteLocation, DistanceUnits unit)
        {
            // The current position is fetched once, on the first conversion, by blocking on an
            // async call; later conversions reuse the cached string until a fetch succeeds.
            if (_currentLocation == null)
            {
                Task.Run(async () =>
                {
                    await GetCurrentLocation();
                }).Wait();
            }

            double distance = 0;
            if (siteLocation != null)
            {
                var siteLocationList = siteLocation.Split(';');
                if (_currentLocation != null)
                {
                    var currentLocationList = _currentLocation?.Split(';');
                    // Both strings are expected as "latitude;longitude"; a site value without a
                    // semicolon or with non-numeric parts throws here, since nothing catches it.
                    distance = Location.CalculateDistance(double.Parse(siteLocationList[0].Trim(), CultureInfo.InvariantCulture),
                        System.Convert.ToDouble(siteLocationList[1].Trim(), CultureInfo.InvariantCulture),
                        System.Convert.ToDouble(currentLocationList[0].Trim(), CultureInfo.InvariantCulture), System.Convert.ToDouble(currentLocationList[1].Trim(), CultureInfo.InvariantCulture), unit);
                    // Rounded to two decimals, so 12.3456 miles shows as "12.35".
                    return Math.Round(distance, 2).ToString();
                }
                // No known current position, so the caller shows the unknown-miles text.
                return null;
            }
            return distance.ToString();
        }

        /// <summary>
        /// Gets the current location.
        /// </summary>
        /// <returns>The current location.</returns>
        private async Task GetCurrentLocation()
        {
            try
            {
                // Without granted location permission the fetch stops quietly and the current
                // position stays null.
                if (await PermissionHelper.Instance.CheckPermission(Plugin.Permissions.Abstractions.Permission.Location) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    return;
                }
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    // Stored with the same "latitude;longitude" layout as site values so both can
                    // be split the same way.
                    _currentLocation = location.Latitude.ToString(CultureInfo.InvariantCulture) + ";" + location.Longitude.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
            }
            catch (PermissionException)
            {
                // Handle permission exception
            }
            catch (Exception)
            {
                // Unable to get location
            }
        }
    }
}
