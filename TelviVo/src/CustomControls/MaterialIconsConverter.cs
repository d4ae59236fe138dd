/*
 * Turns a string, such as a XAML attribute value, into a MaterialIcons value by finding the
 * MaterialIcons field with that name and reading it as a static field.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public sealed class MaterialIconsConverter : TypeConverter
    {
        public override bool CanConvertFrom(Type sourceType)
        {
            if (sourceType == null)
            {
                throw new ArgumentNullException("sourceType");
            }
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(CultureInfo culture, object value)
        {
            if (value == null)
            {
                return null;
            }

            string valueString = value as string;
            if (valueString != null)
            {
                // Names match by ordinal, case-sensitive equality; an unknown name or a non-string
                // value falls through to the exception below, while null returns null.
                var valueProperty = typeof(MaterialIcons).GetRuntimeFields().FirstOrDefault(x => x.Name == valueString);

                if (valueProperty != null)
                {
                    return (MaterialIcons)valueProperty.GetValue(null);
                }
            }

            throw new InvalidOperationException(string.Format("Cannot convert {0} into {1}",
                value, typeof(MaterialIcons)));
        }
    }
}
