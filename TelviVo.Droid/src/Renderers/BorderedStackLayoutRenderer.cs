/*
 * Renders the bordered stack layout on Android. On attach it applies the background and plays a
 * rotate-and-scale animation, and it reapplies the background whenever the background color or the
 * properties named BorderColor or BorderWidth change.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TelviVo.Droid.Renderers;
using Android.Content;
using System.ComponentModel;
using Android.Views;

[assembly: ExportRenderer(typeof(TelviVo.CustomControls.BorderedStackLayout), typeof(BorderedStackLayoutRenderer))]
namespace TelviVo.Droid.Renderers
{
    public partial class BorderedStackLayoutRenderer : VisualElementRenderer<StackLayout>
    {
        public BorderedStackLayoutRenderer(Context context) : base(context)
        {


        }
        
        protected override void OnElementChanged(ElementChangedEventArgs<StackLayout> e)
        {
            base.OnElementChanged(e);
            SetBackground();
            Animate();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The border properties are matched by name string, so renaming them on the shared
            // control would stop this refresh without any error.
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName ||
                e.PropertyName == "BorderColor" ||
                e.PropertyName == "BorderWidth")
            {
                SetBackground();
            }
        }

        public override ViewPropertyAnimator Animate()
        {
          // Element is null when the renderer is detached, so no animation runs then, but the
          // Android animator is still returned.
          if (Element != null) {
              // These animations are started without awaiting, so both scale steps begin together
              // rather than in sequence.
              Element.RotateTo(360, 500);
              Element.ScaleTo(2, 1000);
              Element.ScaleTo(1, 500);
          }
           return base.Animate();
        }
    }

}
