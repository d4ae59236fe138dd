/*
 * Provides an invisible view that takes focus when IsDisplayed turns from false to true, and that
 * resets IsDisplayed to false whenever it loses focus. That reset, pushed back through the two-way
 * binding, lets the next true count as a change and focus the view again. Time, SelectedTime and
 * Format are only stored here.
 */
using System;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class HiddenTimePicker : Xamarin.Forms.View
    {
        public static readonly BindableProperty IsDisplayedProperty =
            BindableProperty.Create(nameof(IsDisplayed), typeof(bool), typeof(HiddenTimePicker), false, BindingMode.TwoWay, propertyChanged: OnIsDisplayedChanged);

        /// <summary>
        /// The default is the local time of day read once when the property is registered, and
        /// every instance created afterwards shares it.
        /// </summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(HiddenTimePicker), DateTime.Now.ToLocalTime().TimeOfDay, BindingMode.OneWay);

        public static readonly BindableProperty SelectedTimeProperty =
            BindableProperty.Create(nameof(SelectedTime), typeof(DateTime), typeof(HiddenTimePicker), DateTime.MinValue, BindingMode.TwoWay);

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(bool), typeof(HiddenTimePicker), false, BindingMode.TwoWay);

        public HiddenTimePicker()
        {
            IsVisible = false;
            Unfocused += OnTimePickerUnfocused;
        }

        public bool Format
        {
            get { return (bool)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public DateTime SelectedTime
        {
            get { return (DateTime)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        public bool IsDisplayed
        {
            get { return (bool)GetValue(IsDisplayedProperty); }
            set { SetValue(IsDisplayedProperty, value); }
        }

        static void OnIsDisplayedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var timePicker = (HiddenTimePicker)bindable;

            if (timePicker == null)
                return;

            // Reassigns the value already held, raising no further change.
            timePicker.IsDisplayed = (bool)newValue;

            // A change to false does not unfocus the view here; closing instead comes from the
            // Unfocused handler.
            if ((bool)newValue && !(bool)oldValue)
            {
                // Toggle Focus from unfocused to focused
                if (timePicker.IsFocused)
                    timePicker.Unfocus();

                timePicker.Focus();
            }
        }
       
        /// <summary>
        /// Subscribed in the constructor, so losing focus for any reason sets IsDisplayed to false.
        /// </summary>
        private void OnTimePickerUnfocused(object sender, EventArgs e)
        {
            var timePicker = (HiddenTimePicker)sender;

            if (timePicker == null)
                return;

            timePicker.IsDisplayed = false;
        }
    }
}
