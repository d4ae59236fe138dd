/*
 * Maps the custom keyboard entry to an Android entry renderer through the assembly attribute. The
 * constructor passes the Android context on to the base renderer, which handles all drawing and
 * input.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Text;

[assembly: ExportRenderer(typeof(TelviVo.CustomControls.CustomKeyboardEntry), typeof(TelviVo.Droid.Renderers.CustomKeyboardEntryRenderer))]
namespace TelviVo.Droid.Renderers
{
	public class CustomKeyboardEntryRenderer : EntryRenderer
	{
		public CustomKeyboardEntryRenderer(Context context) : base(context)
		{
		
		}
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{

			// No customisation is added beyond the base entry renderer.
			base.OnElementChanged(e);
        }
    }

}
