/*
 * Shows an Android time dialog for a HiddenTimePicker element when its IsDisplayed property turns
 * true. Each opening builds a new dialog from the element's Time and Format, and a picked time is
 * written to SelectedTime as today's date at that time. On dismissal the handlers are detached and
 * both the private flag and the element's IsDisplayed are reset, so the element can be shown
 * again.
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


[assembly: Xamarin.Forms.ExportRenderer(typeof(HiddenTimePicker), typeof(TelviVo.Droid.Renderers.HiddenTimePickerRenderer))]
namespace TelviVo.Droid.Renderers
{

    #region HiddenTimePickerRenderer
    public class HiddenTimePickerRenderer : VisualElementRenderer<HiddenTimePicker>
    {
        private TimePickerDialog _dialog;
        private bool _disposed;
        /// <summary>
        /// Tracks whether a dialog is open, so an IsDisplayed change that matches it is ignored.
        /// </summary>
        private bool _isDisplayed;

        public HiddenTimePickerRenderer(Context context) : base(context)
		{
			AutoPackage = false;
		}

		/// <summary>
		/// _disposed keeps a repeated Dispose(true) from touching the dialog again.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
            if (e.PropertyName == HiddenTimePicker.IsDisplayedProperty.PropertyName) {
                OnIsDisplayedChanging();
            }

            base.OnElementPropertyChanged(sender, e);
		}

		private void OnIsDisplayedChanging()
		{
            if (Element.IsDisplayed == _isDisplayed)
			    return;

            // Only a change to true opens a dialog; setting IsDisplayed to false does not close
            // one that is shown.
            if (Element.IsDisplayed && (_isDisplayed == false))
            {
                _isDisplayed = true;

                CreateTimePickerDialog();
                _dialog.Show();
           }
        }

        private void CreateTimePickerDialog()
        {
            var data = Element;
            // Only the hours and minutes of the element's Time are used to seed the dialog.
            var time = DateTime.Today.Add(data.Time).ToLocalTime().TimeOfDay;

			// Format goes into the dialog's 24-hour view flag.
			_dialog = new TimePickerDialog(Context, OnTimeSelected, time.Hours, time.Minutes, data.Format);
			_dialog.CancelEvent += OnTimePickerCancelled;
            _dialog.DismissEvent += OnTimePickerDismissed;
        }

        private void OnTimeSelected (object sender, TimePickerDialog.TimeSetEventArgs e) 
        {
            // Seconds and milliseconds are zero. For example, a pick of 14:30 sets SelectedTime to
            // today at 14:30:00.
            var time = new TimeSpan(0, e.HourOfDay, e.Minute, 0, 0);

            Element.SelectedTime = DateTime.Today.Add(time);
        }

		/// <summary>
		/// Runs for both a set and a cancel. Clearing _isDisplayed first makes the echoed
		/// IsDisplayed change return early.
		/// </summary>
		private void OnTimePickerDismissed(object sender, EventArgs e)
		{
			_dialog.CancelEvent -= OnTimePickerCancelled;
			_dialog.DismissEvent -= OnTimePickerDismissed;

			_isDisplayed = false;

            Element.IsDisplayed = false;

            _dialog = null;
		}

        private void OnTimePickerCancelled(object sender, EventArgs e)
        {}
    }
	#endregion
}
