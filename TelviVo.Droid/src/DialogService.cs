/*
 * Shows native alert and progress dialogs on the main thread, so callers can be on any thread.
 * Each alert first queues a hide of the current loading dialog. The choice methods return a task
 * that completes when a button is pressed or the dialog is cancelled. One progress dialog is
 * tracked in an instance field, and the show and hide work queued to the main thread takes a
 * static lock around it.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;

using TelviVo.DataAccess.Interfaces;
using Xamarin.Forms;

namespace TelviVo.Droid
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Static, so the lock is shared by every instance even though each instance holds its own
        /// loading dialog.
        /// </summary>
        static object ShowHideDialogLocker = new object();
        private ProgressDialog _loadingView;

        public void PresentOKAlert(string title, string content, string cancel = "Ok")
        {
            // HideLoading only queues its work, and the alert is queued after it, so the loading
            // dialog is dismissed before the alert appears.
            HideLoading();

            Device.BeginInvokeOnMainThread(() =>
            {
                var builder = new Android.App.AlertDialog.Builder(Xamarin.Forms.Forms.Context);
                builder.SetTitle(title);
                builder.SetMessage(content);
                builder.SetPositiveButton(cancel, (sender, args) =>
                {
                });
                builder.Show();
            });
        }

        public Task<bool> PresentOKCancelAlert(string title, string content, string cancel = "Cancel", string ok = "Ok")
        {
            HideLoading();

            // Back or a touch outside cancels the dialog, which completes the task with false, as
            // Cancel does.
            var task = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                var builder = new Android.App.AlertDialog.Builder(Xamarin.Forms.Forms.Context);
                builder.SetTitle(title);
                builder.SetMessage(content);
                builder.SetNegativeButton(cancel, (sender, args) =>
                {
                    task.SetResult(false);
                });
                builder.SetPositiveButton(ok, (sender, args) =>
                {
                    task.SetResult(true);
                });
                var dialog = builder.Show();
                // TrySetResult, unlike SetResult, does nothing instead of throwing when the task
                // is already complete.
                dialog.CancelEvent += (sender, args) => task.TrySetResult(false);
            });
            return task.Task;
        }

        public Task<int> Present3ButtonAlert(string title, string content, string leftButton, string middleButton, string rightButton)
        {
            HideLoading();

            var task = new TaskCompletionSource<int>();
            Device.BeginInvokeOnMainThread(() =>
            {
                var builder = new Android.App.AlertDialog.Builder(Xamarin.Forms.Forms.Context);
                builder.SetTitle(title);
                builder.SetMessage(content);
                // Results map to buttons by position: the left neutral button gives 0, the middle
                // negative gives 1 and the right positive gives 2.
                builder.SetNeutralButton(leftButton, (sender, args) =>
                {
                    task.SetResult(0);
                });
                builder.SetNegativeButton(middleButton, (sender, args) =>
                {
                    task.SetResult(1);
                });
                builder.SetPositiveButton(rightButton, (sender, args) =>
                {
                    task.SetResult(2);
                });
                var dialog = builder.Show();
                // Back or a touch outside counts as the left button and completes the task with 0.
                dialog.CancelEvent += (sender, args) => task.TrySetResult(0);
            });
            return task.Task;
        }


        /// <summary>
        /// Replaces any current loading dialog with one that back and outside touches do not close.
        /// With showLoading set, it also gets the spinner style and an Ok button whose handler is
        /// empty.
        /// </summary>
        public void ShowLoading(string title = "Loading...", string message = "Please Wait", bool showLoading = false)
        {
            if (_loadingView != null)
            {
                HideLoading();
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                lock (ShowHideDialogLocker)
                {
                    // Checked again inside the lock because a queued hide or show may have run
                    // since the check made on the calling thread.
                    if (_loadingView != null)
                    {
                        _loadingView.Dismiss();
                    }
                    _loadingView = new ProgressDialog(Forms.Context);
                    _loadingView.SetTitle(title);
                    _loadingView.SetMessage(message);
                    _loadingView.Indeterminate = true;
                    _loadingView.SetCancelable(false);
                    if (showLoading)
                    {
                        _loadingView.SetProgressStyle(ProgressDialogStyle.Spinner);
                        _loadingView.SetButton((int)DialogButtonType.Negative, "Ok", (sender, e) =>
                        {
                        });
                    }
                    _loadingView.Show();
                }
            });
        }


        public void HideLoading()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lock (ShowHideDialogLocker)
                {
                    if (_loadingView != null)
                    {
                        _loadingView.Dismiss();
                    }
                    // Cleared even when already null, so later SetTitleAndMessage calls skip their
                    // update.
                    _loadingView = null;
                }
            });
        }

        public void SetTitleAndMessage(string title = "", string message = "")
        {
            if (_loadingView != null)
            { 
                // The field is read again on the main thread because a queued hide may clear it
                // first. A blank or whitespace title or message leaves that text unchanged.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_loadingView == null)
                    {
                        return;
                    }
                    if (!string.IsNullOrWhiteSpace(title))
                    {
                        _loadingView.SetTitle(title);
                    }
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        _loadingView.SetMessage(message);
                    }
                });
            }
        }
    }
}
