/*
 * Renders a MultiLineLabel so its native TextView can wrap, capping the shown lines at the
 * element's LineCount. Other Label elements get the base rendering unchanged.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MultiLineLabel), typeof(MultiLineLabelRenderer))]
namespace TelviVo.Droid.Renderers
{
    public class MultiLineLabelRenderer : LabelRenderer
    {
        public MultiLineLabelRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The cast yields null for elements that are not MultiLineLabel, so those skip the
            // line settings.
            var thisLabel = e.NewElement as MultiLineLabel;          
            if (thisLabel != null)
            {
                // Single-line mode must be off, otherwise the max line count would have no effect.
                Control.SetSingleLine(false);
                Control.SetMaxLines(thisLabel.LineCount);
            }
        }
    }
}
