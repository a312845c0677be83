/*
 * Negates a bool in both directions, so it can serve two-way bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalneTix.Converter
{
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not a bool counts as false, so it becomes true.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
