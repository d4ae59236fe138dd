/*
 * A modal that collects an email address and returns it as the modal's result when accepted.
 * Nothing is validated here: the text, which may be null or empty, is passed as is to whatever
 * awaits the modal. Accepting also dismisses the soft keyboard through the platform service, even
 * when the task was already completed.
 */
using Microsoft.AppCenter.Crashes;
using Plugin.FilePicker;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.Services.Interfaces;
using TelviVo.SQLiteAccess.Tables;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class ForgotPasswordVM : ModalViewModelBase<string>
    {
        private string _emailAddress;

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                _emailAddress = value;
                NotifyPropertyChanged(nameof(EmailAddress));
            }
        }

        public ForgotPasswordVM()
        {
            AcceptModalButtonText = "Submit";
            CancelModalButtonText = "Cancel";
        }

        public override void AcceptModal()
        {
            if (_taskCompletionSource != null)
            {
                ModalClosedCleanly = true;
                _taskCompletionSource.SetResult(_emailAddress);
                _taskCompletionSource = null;
            }
            DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
        }

    }
}
