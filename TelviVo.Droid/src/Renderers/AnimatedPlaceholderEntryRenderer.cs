/*
 * Renders a Forms Entry on Android by inflating a layout and driving the TextInputLayout inside
 * it, whose hint shows the Entry's placeholder. When a new element attaches, it sets the inflated
 * view as the native control and then pushes text, hint, colors, password and keyboard settings.
 * Later property changes re-run the matching setter. Text flows both ways: native edits write
 * Element.Text, and Element.Text is copied back only when it differs, with a flag blocking the
 * echo.
 */
using System.ComponentModel;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using TelviVo;
using TelviVo.Droid.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Entry = Xamarin.Forms.Entry;

[assembly: ExportRenderer(typeof(TelviVo.CustomControls.AnimatedPlaceholderEntry), typeof(TelviVo.Droid.Renderers.AnimatedPlaceholderEntryRenderer))]
namespace TelviVo.Droid.Renderers
{
using View = Android.Views.View;
public class AnimatedPlaceholderEntryRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<Entry, View>
{
  private TextInputLayout _nativeView;
  /// <summary>
  /// Found lazily on first access and cached, so SetNativeControl must already have run or
  /// FindViewById has nothing to search.
  /// </summary>
  private TextInputLayout NativeView => _nativeView ?? (_nativeView = InitializeNativeView());
  /// <summary>
  /// True only while SetText assigns native text, so the TextChanged event it raises does not write
  /// back into Element.Text.
  /// </summary>
  private bool _preventTextLoop;
  EditText _defaultEditTextForValues;

  public AnimatedPlaceholderEntryRenderer(Context context) : base(context)
  {
  }

  protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
  {
    base.OnElementChanged(e);
    if (e.NewElement != null)
    {
      var control = CreateNativeControl();
      SetNativeControl(control);

      // A plain EditText whose hint colors serve as the default; it must exist before SetHintColor
      // runs below.
      _defaultEditTextForValues = new EditText(Context);
      SetText();
      SetHintText();
      SetTextColor();
      SetBackgroundColor();
      SetHintColor();
      SetIsPassword();
      SetKeyboard();
    }
  }

  protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    base.OnElementPropertyChanged(sender, e);
    if (e.PropertyName == Entry.PlaceholderProperty.PropertyName)
    {
      SetHintText();
    }
    if (e.PropertyName == Entry.TextColorProperty.PropertyName)
    {
      SetTextColor();
    }
    if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
    {
      SetBackgroundColor();
    }
    if (e.PropertyName == Entry.IsPasswordProperty.PropertyName)
    {
      SetIsPassword();
    }
    // Native edits set Element.Text and land here; SetText then finds equal text and assigns
    // nothing, ending the loop.
    if (e.PropertyName == Entry.TextProperty.PropertyName)
    {
      SetText();
    }
    if (e.PropertyName == InputView.KeyboardProperty.PropertyName)
    {
        SetKeyboard();
    }
  }

  private void EditTextOnTextChanged(object sender, Android.Text.TextChangedEventArgs textChangedEventArgs)
  {
    // The cursor position is captured before Element.Text is written, then clamped against the new
    // text.
    var selectionIndex = NativeView.EditText.SelectionStart;

    if (!_preventTextLoop)
    {
      Element.Text = textChangedEventArgs.Text.ToString();
    }

    if (Element == null || Element.Text == null) return;
    // Keeps the cursor inside the text; e.g. cursor at 5 with text "abc" (length 3) sets selection
    // 3.
    var selectionToSet = selectionIndex > Element.Text.Length ? Element.Text.Length : selectionIndex;
    NativeView.EditText.SetSelection(selectionToSet);
  }

  private void SetText()
  {
    _preventTextLoop = true;

    // Skipping equal text avoids resetting the EditText and its cursor on every echoed change.
    if (NativeView.EditText.Text != Element.Text)
    {
      NativeView.EditText.Text = Element.Text;
    }

    _preventTextLoop = false;
  }

  private void SetIsPassword()
  {
    // When not a password the InputType is taken from the Keyboard, so turning IsPassword off
    // restores normal input.
    NativeView.EditText.InputType = Element.IsPassword ? Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword : Element.Keyboard.ToNative();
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
    // With Color.Default the EditText keeps its own current color list instead of a Forms color.
    if (Element.TextColor == Color.Default)
    {
      NativeView.EditText.SetTextColor(NativeView.EditText.TextColors);
      return;
    }

    NativeView.EditText.SetTextColor(Element.TextColor.ToAndroid());
  }

  private void SetHintColor()
  {
    if (Element.PlaceholderColor == Color.Default)
    {
      // Default hint color comes from the fresh EditText created in OnElementChanged.
      NativeView.EditText.SetHintTextColor(_defaultEditTextForValues.HintTextColors);
      return;
    }

    NativeView.EditText.SetHintTextColor(Element.PlaceholderColor.ToAndroid());
  }

  private void SetKeyboard()
  {
    // Uses the same rule as SetIsPassword, so a password setting is kept.
    SetIsPassword();
  }

  private TextInputLayout InitializeNativeView()
  {
    // Subscription happens once, because NativeView caches the result.
    TextInputLayout view = FindViewById<TextInputLayout>(2131230911);
    view.EditText.TextChanged += EditTextOnTextChanged;
    return view;
  }

  protected override View CreateNativeControl()
  {
    return LayoutInflater.From(Context).Inflate(2131427396, null);
  }
}
}
