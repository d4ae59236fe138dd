/*
 * Collects free-text feedback and sends it together with the version and build number read from
 * the app resources. Sending runs on a background task, and the modal's result is set from there.
 * Cancelling asks for confirmation only when some text has been typed.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TelviVo.DataAccess.Enums;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Properties;
using TelviVo.Services;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Feedback form. It completes with Succeeded or Failed depending on whether the server send
    /// returns true.
    /// </summary>
    public class SendFeedbackVM : ModalViewModelBase<ModalResultStatus>
    {
        private string _feedbackText;

        public string FeedbackText
        {
            get => _feedbackText;
            set
            {
                _feedbackText = value;
                NotifyPropertyChanged(nameof(FeedbackText));
            }
        }
        
        public SendFeedbackVM()
        {
            ModalTitle = "Send Feedback";
            AcceptModalButtonText = "Send";
            CancelModalButtonText = "Cancel";
        }

        /// <summary>
        /// async void, because it overrides a void base method. If there is no text, or the text is
        /// only whitespace, the modal closes at once; otherwise it closes only when the dialog
        /// returns true.
        /// </summary>
        public override async void CancelModal()
        {
            //If changes confirm close
            var shouldCloseModal = string.IsNullOrWhiteSpace(FeedbackText);
            
            if (!shouldCloseModal)
            {
                shouldCloseModal = await NotificationService.DialogService.PresentOKCancelAlert("Cancel Send Feeback", 
                                                                                           "Changes will be lost, continue?", 
                                                                                           "Cancel", 
                                                                                           "Ok");   
            }

            if (shouldCloseModal)
            {
                base.CancelModal();
            }
        }

        public override async void AcceptModal()
        {
            await AcceptModalAsync();
        }

        private async Task AcceptModalAsync()
        {
            // Whitespace-only text counts as empty: the alert is shown and the modal stays open,
            // with no result set.
            if (string.IsNullOrWhiteSpace(FeedbackText))
            {
                NotificationService.DialogService.PresentOKAlert("Unable to Send Feedback", 
                                                   "Please enter a description above then try sending the message again.", 
                                                   "Ok");
            }
            else
            {
                NotificationService.DialogService.ShowLoading("Sending", "Please Wait", false);

                // The send runs off the UI thread, so SetResult is also called on that background
                // thread.
                await Task.Run(() =>
                {
                    var feedback = new FeedbackDTO()
                    {
                        Body = this.FeedbackText
                    };
                    var version = Resources.ResourceManager.GetString("Version");
                    var buildNumber = Resources.ResourceManager.GetString("BuildNumber");
                    // A true return from SendFeedback maps to Succeeded and false maps to Failed.
                    var result = UoW.Feedbacks.SendFeedback(feedback, version, buildNumber) ? ModalResultStatus.Succeeded : ModalResultStatus.Failed;

                    if (_taskCompletionSource != null)
                    {
                        ModalClosedCleanly = true;
                        
                        _taskCompletionSource.SetResult(result);  
                        _taskCompletionSource = null; 
                    }
                });
            }
        }
    }
}
