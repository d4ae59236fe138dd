/*
 * Replaces the renderer for every Xamarin.Forms SearchBar and makes the native search plate's
 * background transparent. This removes the line the plate draws under the text field.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TelviVo.Droid.Renderers;
using TelviVo.CustomControls;

[assembly: ExportRenderer(typeof(SearchBar), typeof(NoUnderlineSearchBarRenderer))]

namespace TelviVo.Droid.Renderers
{
    public class NoUnderlineSearchBarRenderer : SearchBarRenderer
    {
        public NoUnderlineSearchBarRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // The search plate is a framework view, so its id is found by name at run time.
                // GetIdentifier returns 0 when no such resource exists.
                int plateId = this.Resources.GetIdentifier("android:id/search_plate", null, null);
                var searchPlate = Control.FindViewById(plateId);
                // Only the plate's background is changed; the rest of the search view keeps its
                // styling.
                searchPlate.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
