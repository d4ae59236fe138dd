/*
 * Lets XAML give an Image its source as a plain string, through an attached property whose change
 * callback does the conversion.
 */
using Xamarin.Forms;

namespace TelviVo.AttachedProperties
{
    /// <summary>
    /// Attached ImageSource: a file name set on an Image becomes its Source.
    /// </summary>
    public static class ImageProperties
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.CreateAttached("ImageSource", typeof(string), typeof(ImageProperties), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if (bindable is Image image)
                    {
                        // The cast feeds ImageSource's implicit conversion from string. On any
                        // element other than Image, the value is stored but does nothing.
                        image.Source = (string)newValue;
                    }
                });

        public static string GetImageSource(BindableObject view)
        {
            return (string)view.GetValue(ImageSourceProperty);
        }

        public static void SetImageSource(BindableObject view, string value)
        {
            view.SetValue(ImageSourceProperty, value);
        }
    }
}
