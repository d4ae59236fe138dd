/*
 * Provides an invisible view whose display is driven through focus. Setting IsDisplayed from false
 * to true focuses the view, and setting it from true to false unfocuses it. The initial date, the
 * allowed range and the selected date are only stored as bindable properties here.
 */
using System;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class HiddenDatePicker : Xamarin.Forms.View
    {
        /// <summary>
        /// The default is DateTime.Today as read once when the property is registered, so it stays
        /// fixed at that day for the life of the process.
        /// </summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(HiddenDatePicker), DateTime.Today, BindingMode.OneWay);

        public static readonly BindableProperty MinimumDateProperty =
            BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(HiddenDatePicker), new DateTime(1900, 1, 1), BindingMode.OneWay);

        public static readonly BindableProperty MaximumDateProperty =
            BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(HiddenDatePicker), new DateTime(2100, 12, 31), BindingMode.OneWay);

        public static readonly BindableProperty IsDisplayedProperty =
            BindableProperty.Create(nameof(IsDisplayed), typeof(bool), typeof(HiddenDatePicker), false, BindingMode.TwoWay, propertyChanged: OnIsDisplayedChanged);

        /// <summary>
        /// Defaults to DateTime.MinValue and binds two-way; this class never writes it.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(HiddenDatePicker), DateTime.MinValue, BindingMode.TwoWay);

        public HiddenDatePicker()
        {
            IsVisible = false;
        }

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public DateTime MaximumDate
        {
            get { return (DateTime)GetValue(MaximumDateProperty); }
            set { SetValue(MaximumDateProperty, value); }
        }

        public DateTime MinimumDate
        {
            get { return (DateTime)GetValue(MinimumDateProperty); }
            set { SetValue(MinimumDateProperty, value); }
        }

        public bool IsDisplayed
        {
            get { return (bool)GetValue(IsDisplayedProperty); }
            set { SetValue(IsDisplayedProperty, value); }
        }

        static void OnIsDisplayedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var datePicker = (HiddenDatePicker)bindable;

            if (datePicker == null)
                return;

            // Assigns the value the property already holds, so it raises no further change.
            datePicker.IsDisplayed = (bool)newValue;

            // Only a false-to-true change focuses the view; setting true while it is already true
            // does nothing, so the bound source has to go back to false before the picker can be
            // shown again.
            if ((bool)newValue && !(bool)oldValue)
            {
                // Toggle Focus from unfocused to focused
                if (datePicker.IsFocused)
                    datePicker.Unfocus();

                datePicker.Focus();
            }

            if ((bool)oldValue && !(bool)newValue)
            {
                datePicker.Unfocus();
            }
        }
    }
}
