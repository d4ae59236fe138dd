/*
 * Hides the soft keyboard for the current activity, then removes focus from the focused view if it
 * is an EditText. The current activity comes from CrossCurrentActivity each time, so the call acts
 * on whichever activity is in front.
 */
using Android.Content;
using Android.Views.InputMethods;
using Plugin.CurrentActivity;
using TelviVo.Droid.PhoneSpecific;
using TelviVo.Services.Interfaces;
using Xamarin.Forms;

namespace TelviVo.Droid.PhoneSpecific
{
    using View = Android.Views.View;
    public class AndroidForceKeyboardDismissalService : IForceKeyboardDismissalService
    {
        public void DismissKeyboard()
        {
            InputMethodManager inputMethodManager = InputMethodManager.FromContext(CrossCurrentActivity.Current.Activity.ApplicationContext);
            // The decor view's window token targets the whole activity window; NotAlways asks
            // Android to hide input shown implicitly, not input the user forced open.
            inputMethodManager?.HideSoftInputFromWindow(CrossCurrentActivity.Current.Activity.Window.DecorView.WindowToken, HideSoftInputFlags.NotAlways);

            View view = CrossCurrentActivity.Current.Activity.CurrentFocus;
            // Focus is cleared only for text fields, so other focused views keep their focus.
            if (view != null && view is Android.Widget.EditText)
                view.ClearFocus();
        }
    }
}
