using System;
using System.Globalization;
using VelvoLio.Localization;
using Xamarin.Forms;

namespace VelvoLio.Shared.Converters
{
    /// <summary>
    /// Looks up the key made of the parameter followed by the value; a key the resources lack
    /// shows the value's own text.
    /// </summary>
    public class LocalizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value?.ToString();
            return TranslateHelper.Instance.GetLocalizedString($"{parameter}{text}") ?? text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
