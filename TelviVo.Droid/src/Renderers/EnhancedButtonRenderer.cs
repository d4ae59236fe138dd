/*
 * Copies an EnhancedButton's Padding onto the native Android button when the element attaches and
 * again whenever a property named "Padding" changes.
 */
using Android.Content;
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(EnhancedButton), typeof(EnhancedButtonRenderer))]
namespace TelviVo.Droid.Renderers
{
    public class EnhancedButtonRenderer : ButtonRenderer
    {

        public EnhancedButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            UpdatePadding();
        }
        protected override void OnElementPropertyChanged(object sender,System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // A literal name is compared here, so it must match the bindable property's name
            // exactly.
            if (e.PropertyName == "Padding")
            {
              UpdatePadding();
            }
        }

        private void UpdatePadding()
        {
          // For a plain Button the as-cast yields null and the native padding is left unchanged.
          var button = Element as EnhancedButton;
          if (button != null)
          {
            // Values are truncated to whole pixels; e.g. 8.7 becomes 8.
            Control.SetPadding((int)button.Padding.Left, (int)button.Padding.Top, (int)button.Padding.Right, (int)button.Padding.Bottom);
          }
        }
    }
}
