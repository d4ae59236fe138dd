/*
 * Renders an UnderlineLabel by adding the underline paint flag to the native TextView. The flag is
 * set once, when an element is attached.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using System;
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(UnderlineLabel), typeof(UnderlineLabelRenderer))]
namespace TelviVo.Droid.Renderers
{
    public class UnderlineLabelRenderer : LabelRenderer
    {
        public UnderlineLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            try
            {
                // The bitwise OR keeps any paint flags already set, such as anti-aliasing, and
                // only adds underlining.
                Control.PaintFlags = Control.PaintFlags | PaintFlags.UnderlineText;
            }
            catch(Exception ex)
            {

            }
            
        }
    }
}
