/*
 * Renders an IconButton as a native button whose typeface is loaded from the
 * MaterialIcons-Regular.ttf asset and whose text is always the element's Icon. Both element setup
 * and later Text or Icon changes write Icon into Element.Text, so any other text set on the button
 * is replaced.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using System.ComponentModel;
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(IconButton), typeof(IconButtonRenderer))]
namespace TelviVo.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class IconButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        public IconButtonRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (Control == null || Element == null)
                return;

            // A new Typeface is created from the asset each time an element is attached.
            Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "MaterialIcons-Regular.ttf");
            Element.Text = ((IconButton)Element).Icon;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null || Element == null)
                return;

            if (e.PropertyName == IconButton.IconProperty.PropertyName || e.PropertyName == Button.TextProperty.PropertyName)
            {
                // Writing Text raises another TextProperty change that re-enters this method. It
                // sets the same value again, which a bindable property does not report as a
                // change, so the loop ends.
                Element.Text = ((IconButton)Element).Icon;
            }
        }
    }
}
