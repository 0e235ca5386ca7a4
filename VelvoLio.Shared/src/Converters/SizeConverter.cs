/*
 * Formats an int byte count with a 1024-based unit suffix, rounded to one decimal place. Null
 * input gives an empty string, and so does any input that is not an int.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelvoLio.Shared.Converters
{
    public class SizeConverter : IValueConverter
    {
        private readonly string[] suffics = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is int size)
            {
                // neaten the file size reading
                if (size == 0)
                {
                    return $"0 {suffics[0]}";
                }
                int number = Math.Abs(size);
                // place is the floor of log base 1024 of the absolute size; for example, 1536
                // gives about 1.06, so place is 1 and 1536/1024 = 1.5, which prints as "1.5 KB".
                int place = System.Convert.ToInt32(Math.Floor(Math.Log(number, 1024)));
                var num = Math.Round(number / Math.Pow(1024, place), 1);
                // The sign comes back from size, so -2048 becomes "-2 KB".
                return $"{(Math.Sign(size) * num)} {suffics[place]}";
            }
            return string.Empty;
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
    }
}
