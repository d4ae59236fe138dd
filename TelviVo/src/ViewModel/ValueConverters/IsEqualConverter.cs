using System;
using System.Globalization;
using Xamarin.Forms;

namespace TelviVo.ViewModel.ValueConverters
{
    public class IsEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both operands are typed object, so Equals is used to compare values, not references.
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == parameter;
        }
    }
}
