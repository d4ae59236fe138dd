using Android.Graphics.Drawables;
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TelviVo.Droid.Renderers
{
    public partial class BorderedStackLayoutRenderer
    {
        /// <summary>
        /// Draws the layout's background color inside its border, with each corner rounded by its
        /// own radius. Radii and border width are Forms units, turned into pixels here.
        /// </summary>
        void SetBackground()
        {
            if (!(Element is BorderedStackLayout layout))
            {
                return;
            }

            float topLeft = Context.ToPixels(layout.TopLeftCornerRadius);
            float topRight = Context.ToPixels(layout.TopRightCornerRadius);
            float bottomRight = Context.ToPixels(layout.BottomRightCornerRadius);
            float bottomLeft = Context.ToPixels(layout.BottomLeftCornerRadius);

            GradientDrawable gd = new GradientDrawable();
            gd.SetColor((int)layout.BackgroundColor.ToAndroid(Color.Transparent));
            // Two radii (x, y) for each corner, clockwise from the top left.
            gd.SetCornerRadii(new[] { topLeft, topLeft, topRight, topRight, bottomRight, bottomRight, bottomLeft, bottomLeft });
            gd.SetStroke((int)Context.ToPixels(layout.BorderWidth), layout.BorderColor.ToAndroid());

            Background = gd;
        }
    }
}
