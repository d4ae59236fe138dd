/*
 * Styles a CustomEditor's native text area on Android. It applies a rounded gray border when
 * DisplayBorder is set and a transparent background when HideEntryUnderline is set. It also sets
 * the placeholder as the hint and makes the action key Done. This setup runs only when both the
 * native control and a new element exist; afterwards only Placeholder changes are reapplied.
 */
using TelviVo.CustomControls;
using TelviVo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Views.InputMethods;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]
namespace TelviVo.Droid.Renderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Control != null && e.NewElement != null)
            {
                var customEditor = (CustomEditor)e.NewElement;
                if (customEditor.DisplayBorder)
                {
                    // Add a border to the text area.
                    // Set the border to be a rounded rectangle.
                    GradientDrawable gd = new GradientDrawable();
                    gd.SetColor(Color.Transparent.ToAndroid());
                    // Radius 14 and stroke width 2 are in pixels, as GradientDrawable takes them.
                    gd.SetCornerRadius(14);
                    gd.SetStroke(2, Color.Gray.ToAndroid());

                    // Set the background property depending on OS version.
                    if ((int)Android.OS.Build.VERSION.SdkInt < 16)
                    {
                        // SetBackground exists only from API 16, so older versions use the earlier
                        // SetBackgroundDrawable.
                        Control.SetBackgroundDrawable(gd);
                    }
                    else
                    {
                        Control.SetBackground(gd);
                    }
                }

                // This runs after the border step, so when both flags are true the transparent
                // color replaces the border drawable.
                if (customEditor.HideEntryUnderline)
                {
                    Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
                }

                Control.Hint = customEditor.Placeholder;

                // Allow users to close the on screen keyboard by pressing the done button.
				Control.ImeOptions = ImeAction.Done;
            }

        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == CustomEditor.PlaceholderProperty.PropertyName)
            {
                // The cast holds because this renderer is exported for CustomEditor only.
                var customEditor = (CustomEditor)Element;
                Control.Hint = customEditor.Placeholder;
            }
        }
    }

}
