/*
 * Turns a list of validation messages into its first message, so a label can show one error at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace JalneTix.Converter
{
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, a value that is not a string sequence, and an empty list all give
            // null, so the bound text is empty.
            return (value as IEnumerable<string>)?.FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way, because a two-way binding would reach
            // this method and throw.
            throw new NotImplementedException();
        }
    }
}
