/*
 * Maps a Xamarin.Forms Keyboard to the Android input type flags set on a native EditText. Each
 * known keyboard is matched in turn, and any keyboard that no check matches is given the password
 * input type.
 */
using Android.Text;
using Xamarin.Forms;


namespace TelviVo.Droid.Extensions
{
    public static class KeyboardExtensions
    {
        public static InputTypes ToNative(this Keyboard input)
        {
            if (input == Keyboard.Url)
                return InputTypes.ClassText | InputTypes.TextVariationUri;
            if (input == Keyboard.Email)
                return InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
            if (input == Keyboard.Numeric)
                return InputTypes.ClassNumber;
            if (input == Keyboard.Chat)
                return InputTypes.ClassText | InputTypes.TextVariationShortMessage;
            if (input == Keyboard.Telephone)
                return InputTypes.ClassPhone;
            // Text keyboards also turn off suggestions, unlike the plain ClassText result of other
            // text classes.
            if (input == Keyboard.Text)
                return InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
            
            // Reached by every keyboard not matched above, for example Default or Plain, so those
            // fields mask their input.
            return InputTypes.ClassText | InputTypes.TextVariationPassword;

        }
    }
}
