/*
 * Adds to Picker a string DisplayProperty that becomes ItemDisplayBinding on every change, plus
 * two bindable text layout settings that default to one line and tail truncation.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    /// <summary>
    /// Picker that shows each item by the property path in DisplayProperty (e.g. "Module.Name").
    /// LineCount and LineBreakMode are read by the platform renderer.
    /// </summary>
    public class BindablePicker : Picker
    {
        /// <summary>
        /// Null or empty clears ItemDisplayBinding, so the Picker shows each item's ToString. Any
        /// other value is a path evaluated on each item.
        /// </summary>
        public static readonly BindableProperty DisplayPropertyProperty =
            BindableProperty.Create(nameof(DisplayProperty), typeof(string), typeof(BindablePicker), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((Picker)bindable).ItemDisplayBinding = string.IsNullOrEmpty((string)newValue) ? null : new Binding((string)newValue));

        /// <summary>
        /// Nothing here limits the value, so zero or negative counts pass on as set.
        /// </summary>
        public static readonly BindableProperty LineCountProperty =
            BindableProperty.Create(nameof(LineCount), typeof(int), typeof(BindablePicker), 1);

        public static readonly BindableProperty LineBreakModeProperty =
            BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(BindablePicker), LineBreakMode.TailTruncation);

        /// <summary>
        /// Reading it returns the path string. The binding built from it lives only in
        /// ItemDisplayBinding, so setting ItemDisplayBinding directly is not reflected here.
        /// </summary>
        public string DisplayProperty
        {
            get => (string)GetValue(DisplayPropertyProperty);
            set => SetValue(DisplayPropertyProperty, value);
        }

        public int LineCount
        {
            get => (int)GetValue(LineCountProperty);
            set => SetValue(LineCountProperty, value);
        }

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
        }
    }
}
