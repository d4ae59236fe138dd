/*
 * Shows an Android date dialog for a HiddenDatePicker element when its IsDisplayed property turns
 * true; the renderer has no visible native view of its own. That change builds a new dialog,
 * applies the element's minimum and maximum dates, and shows it. A chosen date is written to
 * SelectedDate. When the dialog closes, the dismiss handler clears both the private flag and the
 * element's IsDisplayed, so the element can be opened again.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using System.ComponentModel;
using TelviVo.CustomControls;
using Xamarin.Forms.Platform.Android;
using Java.Lang;


[assembly: Xamarin.Forms.ExportRenderer(typeof(HiddenDatePicker), typeof(TelviVo.Droid.Renderers.HiddenDatePickerRenderer))]
namespace TelviVo.Droid.Renderers
{

    #region HiddenDatePickerRenderer
    public class HiddenDatePickerRenderer : VisualElementRenderer<HiddenDatePicker>
    {
        private DatePickerDialog _dialog;
        private bool _disposed;
        /// <summary>
        /// Tracks whether a dialog is open. It is compared with Element.IsDisplayed so that
        /// repeated or echoed changes are ignored.
        /// </summary>
        private bool _isDisplayed;

        public HiddenDatePickerRenderer(Context context) : base(context)
		{
			// Turns off the base renderer's automatic packaging of child elements.
			AutoPackage = false;
		}

		protected override void Dispose(bool disposing)
		{
			// _disposed makes a second Dispose(true) skip the dialog teardown.
			if(disposing && (_disposed == false))
			{
				_disposed = true;

				if(_dialog != null)
				{
					_dialog.Hide();
					_dialog.Dispose();
					_dialog =  null;
				}
			}

			base.Dispose(disposing);
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            if (e.PropertyName == HiddenDatePicker.IsDisplayedProperty.PropertyName) {
                OnIsDisplayedChanging();
            }

            base.OnElementPropertyChanged(sender, e);
		}

		/// <summary>
		/// Only a change to true opens a dialog; a change to false while a dialog is shown leaves
		/// it open.
		/// </summary>
		private void OnIsDisplayedChanging()
		{
            if (Element.IsDisplayed == _isDisplayed)
			    return;

            if (Element.IsDisplayed && (_isDisplayed == false))
            {
                _isDisplayed = true;

                CreateDatePickerDialog();
                _dialog.Show();
           }
        }

        private void CreateDatePickerDialog()
        {
            var data = Element;

			// Android months run from 0 to 11, so a Date in March (3) is passed as 2.
			_dialog = new DatePickerDialog(Context, OnDateSelected, data.Date.Year, data.Date.Month -1 , data.Date.Day);
			_dialog.CancelEvent += OnDatePickerCancelled;
            _dialog.DismissEvent += OnDatePickerDismissed;

            // The limits are set after the dialog exists, because both setters do nothing while
            // _dialog is null.
            SetMinimumDate();
            SetMaximumDate();
        }

        private void OnDateSelected(object sender, DatePickerDialog.DateSetEventArgs e)
        {

            Element.SelectedDate = e.Date;
        }

		/// <summary>
		/// Runs after a date is set or the dialog is cancelled. _isDisplayed is cleared before
		/// Element.IsDisplayed, so the property change raised by that assignment finds both values
		/// false and returns early.
		/// </summary>
		private void OnDatePickerDismissed(object sender, EventArgs e)
		{
			_dialog.CancelEvent -= OnDatePickerCancelled;
			_dialog.DismissEvent -= OnDatePickerDismissed;

			_isDisplayed = false;

            Element.IsDisplayed = false;

            _dialog = null;
		}

        private void OnDatePickerCancelled(object sender, EventArgs e)
        {}

		private void SetMinimumDate()
		{
            if (_dialog != null)
            {
                DateTime time = Element.MinimumDate;
                time = time.ToUniversalTime();
                // DateTime.MinValue plus 1969 years is 1970-01-01, so this gives milliseconds
                // since the Unix epoch, which MinDate expects. For example, 1970-01-02 00:00 UTC
                // gives 86400000.
                _dialog.DatePicker.MinDate = (long) (time.Subtract(DateTime.MinValue.AddYears(1969)).TotalMilliseconds);
            }
		}

		private void SetMaximumDate()
		{
            if (_dialog != null)
            {
				DateTime time = Element.MaximumDate;
                time = time.ToUniversalTime();
                // Same epoch conversion as the minimum date, applied to MaximumDate.
                _dialog.DatePicker.MaxDate = (long)(time.Subtract(DateTime.MinValue.AddYears(1969)).TotalMilliseconds);
            }
		}
	}
	#endregion
}
