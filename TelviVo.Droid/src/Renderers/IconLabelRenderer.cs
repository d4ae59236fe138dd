/*
 * Renders an IconLabel with the MaterialIcons-Regular.ttf asset typeface and shows the element's
 * Icon as the native text. Only the native TextView's text is set, so the element's own Text is
 * left unchanged.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using System.ComponentModel;
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(IconLabel), typeof(IconLabelRenderer))]
namespace TelviVo.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class IconLabelRenderer : LabelRenderer
    {
        public IconLabelRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control == null || Element == null)
                return;

            Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "MaterialIcons-Regular.ttf");
            Control.Text = ((IconLabel)Element).Icon;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first and may copy Label.Text to the native view. The Icon
            // written afterwards therefore wins.
            base.OnElementPropertyChanged(sender, e);

            if (Control == null || Element == null)
                return;

            // Text changes are caught as well, so the base renderer's write of Text is overwritten
            // with Icon.
            if (e.PropertyName == IconLabel.IconProperty.PropertyName || e.PropertyName == Label.TextProperty.PropertyName)
            {
                Control.Text = ((IconLabel)Element).Icon;
            }
        }
    }
}
