/*
 * Convert yields true when a string has visible characters and false for null, empty or
 * whitespace; a bool is negated and any other value gives false. ConvertBack applies the opposite
 * string test and returns bools unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelviVo.ViewModel.ValueConverters
{
    public class StringIsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string || value == null)
                return !string.IsNullOrWhiteSpace((string) value);

            if (value is bool)
                return !(bool) value;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string || value == null)
                return string.IsNullOrWhiteSpace((string) value);

            if (value is bool)
                return (bool) value;

            return false;
        }
    }
}
