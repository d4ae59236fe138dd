/*
 * Button with a bindable Icon property that holds a MaterialIcons value. The class itself does not
 * read Icon.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class IconButton : Button
    {
        /// <summary>
        /// Registered through the generic Create overload with a null default and a one-way binding
        /// mode.
        /// </summary>
        public static BindableProperty IconProperty =
              BindableProperty.Create<IconButton, MaterialIcons>(
                  x => x.Icon,
                  null,
                  BindingMode.OneWay);

        public MaterialIcons Icon
        {
            get
            {
                return (MaterialIcons)GetValue(IconProperty);
            }

            set
            {
                SetValue(IconProperty, value);
            }
        }
    }
}
