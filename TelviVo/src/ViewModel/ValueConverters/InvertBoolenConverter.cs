/*
 * Negates bool values in both directions, so converting and then converting back restores the
 * original; any non-bool value, including null, passes through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelviVo.ViewModel.ValueConverters
{
    public class InvertBoolenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;

            return value;
        }
    }
}
