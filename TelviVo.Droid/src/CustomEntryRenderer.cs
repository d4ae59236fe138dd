/*
 * Android renderer for CustomEntry that, once the base renderer has built the native text field,
 * restyles its background according to the element's HideEntryUnderline and DisplayBorder flags.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(TelviVo.Droid.CustomEntryRenderer))]
namespace TelviVo.Droid
{
	public class CustomEntryRenderer : EntryRenderer
	{
		public CustomEntryRenderer(Context context) : base(context)
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				var element = (CustomEntry)Element;
				if (element != null && element.HideEntryUnderline)
				{
					Control.SetBackgroundColor(Color.Transparent.ToAndroid());
				}
				// This runs after the underline step, so with both flags set the bordered drawable
				// replaces the transparent color.
				if (element != null && element.DisplayBorder)
				{
					GradientDrawable gd = new GradientDrawable();
					gd.SetColor((int)Color.Transparent.ToAndroid());
					gd.SetCornerRadius(14);
					gd.SetStroke(2, Color.Gray.ToAndroid());

					// SetBackground exists only from API 16 on, so older versions need
					// SetBackgroundDrawable.
					if ((int)Android.OS.Build.VERSION.SdkInt < 16)
					{
						Control.SetBackgroundDrawable(gd);
					}
					else
						Control.SetBackground(gd);

				}

			}
		}
	}
}
