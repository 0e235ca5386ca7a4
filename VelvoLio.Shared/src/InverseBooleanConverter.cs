/*
 * Negates a boolean for Xamarin.Forms bindings, and rejects any binding whose target type is not
 * bool.
 */
namespace VelvoLio.Shared
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            // The unboxing cast throws if the source value is null or not a bool.
            return !(bool)value;
        }

        // No need to implement converting back on a one-way binding 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();

    }
}
