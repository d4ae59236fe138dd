/*
 * Keeps at most one IconTintColorEffectRouter on an element, matching the attached TintColor. Each
 * change removes the router already there and adds a new one for any color but Color.Default.
 */
using System.Linq;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    /// <summary>
    /// Attached TintColor: setting it puts an IconTintColorEffectRouter with that color on the
    /// element; the platform effect tints the icon.
    /// </summary>
    public static class IconTintColorEffect
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), Color.Default,
                propertyChanged: OnTintColorChanged);

        public static Color GetTintColor(BindableObject view)
        {
            return (Color)view.GetValue(TintColorProperty);
        }

        public static void SetTintColor(BindableObject view, Color value)
        {
            view.SetValue(TintColorProperty, value);
        }

        static void OnTintColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only Elements carry Effects, so on other bindable objects the value is stored with
            // no effect.
            if (!(bindable is Element element))
            {
                return;
            }

            var old = element.Effects.OfType<IconTintColorEffectRouter>().FirstOrDefault();
            if (old != null)
            {
                element.Effects.Remove(old);
            }

            // Going back to Color.Default leaves the element with no router at all.
            if ((Color)newValue != Color.Default)
            {
                element.Effects.Add(new IconTintColorEffectRouter((Color)newValue));
            }
        }
    }
}
