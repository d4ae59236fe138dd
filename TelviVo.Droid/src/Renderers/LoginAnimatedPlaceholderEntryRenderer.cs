/*
 * Renders a LoginAnimatedPlaceholderEntry as an inflated layout that holds a TextInputLayout, and
 * keeps the Entry's text, placeholder, colours, keyboard and password flag in step with it. The
 * TextInputLayout is found lazily on first use, and that lookup hooks the EditText's TextChanged
 * event. Text flows both ways: element changes go through SetText, and native edits go through
 * EditTextOnTextChanged. A flag stops each direction from echoing back into the other.
 */
using System.ComponentModel;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using TelviVo.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using CTextView = Android.Widget.TextView;
using Android.Graphics;
using TelviVo.Droid.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Color = Xamarin.Forms.Color;
using MaterialAnimatedEntry = TelviVo.CustomControls.LoginAnimatedPlaceholderEntry;
using ViewExtensions = Xamarin.Forms.Platform.Android.ViewExtensions;



[assembly: ExportRenderer(typeof(MaterialAnimatedEntry), typeof(LoginAnimatedPlaceholderEntryRenderer), Priority = 1)]
namespace TelviVo.Droid.Renderers
{
    using View = Android.Views.View;
    class LoginAnimatedPlaceholderEntryRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<Entry, View>
    {
        public LoginAnimatedPlaceholderEntryRenderer(Context context)
            : base(context) { }

        private TextInputLayout _nativeView;
        private TextInputLayout NativeView
        {
            // Looked up through FindViewById on the renderer, so it must not be read before
            // SetNativeControl has added the inflated layout.
            get { return _nativeView ?? (_nativeView = InitializeNativeView()); }
        }

        /// <summary>
        /// True while SetText writes to the EditText, so the TextChanged that write raises is not
        /// copied back to the element.
        /// </summary>
        private bool _preventTextLoop;


        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Setup runs only for the first element. SetText comes right after SetNativeControl,
            // and its first NativeView access attaches the TextChanged handler.
            if (e.OldElement == null)
            {
                View nativeControl = CreateNativeControl();
                SetNativeControl(nativeControl);
                SetText();

                SetHintText();
                SetBackgroundColor();
                SetTextColor();
                // SetKeyboard replaces the whole input type, so it runs before SetIsPassword to
                // let the password mode win on first setup.
                SetKeyboard();
                SetIsPassword();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Entry.PlaceholderProperty.PropertyName)
                SetHintText();

            if (e.PropertyName == Entry.TextColorProperty.PropertyName)
                SetTextColor();

            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                SetBackgroundColor();

            if (e.PropertyName == Entry.IsPasswordProperty.PropertyName)
                SetIsPassword();

            if (e.PropertyName == Entry.TextProperty.PropertyName)
                SetText();

            // A later Keyboard change overwrites the input type, including any password mode set
            // earlier.
            if (e.PropertyName == InputView.KeyboardProperty.PropertyName)
                SetKeyboard();

        }


        private void EditTextOnTextChanged(object sender, Android.Text.TextChangedEventArgs textChangedEventArgs)
        {
            // The caret position is read before the element's text is updated, then clamped to the
            // new length. For example, a caret at 7 with text of length 5 moves to 5.
            int position = NativeView.EditText.SelectionStart;
            if (!_preventTextLoop && Element != null)
                Element.Text = textChangedEventArgs.Text.ToString();

            if (Element == null || Element.Text == null)
                return;

            int selection = position > Element.Text.Length ? Element.Text.Length : position;
            NativeView.EditText.SetSelection(selection);
        }

        private void SetText()
        {
            _preventTextLoop = true;
            // Writing only when the text differs avoids resetting the caret when an echoed element
            // change carries the same text.
            if (NativeView.EditText.Text != Element.Text)
                NativeView.EditText.Text = Element.Text;

            _preventTextLoop = false;
        }

        private void SetIsPassword()
        {
            // Switches into password mode, and back to visible text when IsPassword is turned off;
            // a field that never was a password keeps its input type.
            NativeView.EditText.InputType = Element.IsPassword ? InputTypes.ClassText | InputTypes.TextVariationPassword
                : NativeView.EditText.InputType == (InputTypes.ClassText | InputTypes.TextVariationPassword) ? InputTypes.ClassText | InputTypes.TextVariationVisiblePassword : NativeView.EditText.InputType;
        }

        public void SetBackgroundColor()
        {
            NativeView.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }

        private void SetHintText()
        {
            NativeView.Hint = Element.Placeholder;
        }

        private void SetTextColor()
        {
            if (Element.TextColor == Color.Default)
                NativeView.EditText.SetTextColor(NativeView.EditText.TextColors);
            else
                NativeView.EditText.SetTextColor(Element.TextColor.ToAndroid());
        }

        private void SetKeyboard()
        {
            NativeView.EditText.InputType = Element.Keyboard.ToNative();
        }

        private TextInputLayout InitializeNativeView()
        {
            TextInputLayout text = FindViewById<TextInputLayout>(Resource.Id.material_text_input);
            text.EditText.TextChanged += EditTextOnTextChanged;
            return text;
        }


        protected override View CreateNativeControl()
        {
            // The layout is inflated with no parent; SetNativeControl attaches it to the renderer.
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.material_text_input, null);
            return view;
        }

    }
}
