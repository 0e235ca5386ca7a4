using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelvoLio.Shared.Converters
{
    /// <summary>
    /// Shows a last calibration time in the app's date and time format; a date never set shows
    /// "N/A".
    /// </summary>
    public class CalibrationDateTimeConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date && date != default(DateTime))
            {
                return date.ToString("MM-dd-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
            }
            return "N/A";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
