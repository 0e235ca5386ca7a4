using System;
using System.Globalization;
using VelvoLio.Models.ResponseModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.Converters
{
    /// <summary>
    /// Joins a .bin file's creation date and time with a space.
    /// </summary>
    public class DateTimeConcatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is FileImportDetailsModel file ? $"{file.CreatedDate} {file.CreateTime}".Trim() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
