/*
 * A modal that collects a new password and its confirmation. Once both pass local checks, it
 * returns the new password as the modal's result. Unlike ChangePasswordVM, it has no
 * current-password field and makes no data-layer call, so validation is purely local. A failed
 * check shows an alert and leaves the task uncompleted.
 */
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Enum;
using TelviVo.Services;
using TelviVo.Services.Interfaces;
using Xamarin.Forms;
using static TelviVo.Services.NotificationService;
using TelviVo.DataModel.TransferObjects;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Crashes;

namespace TelviVo.ViewModel
{
    public class ResetPasswordVM : ModalViewModelBase<string>
    {
        private string _newPassword;
        private string _confirmPassword;

        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                _newPassword = value;
                NotifyPropertyChanged(nameof(NewPassword));
            }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                NotifyPropertyChanged(nameof(ConfirmPassword));
            }
        }

        public ResetPasswordVM()
        {
            AcceptModalButtonText = "Submit";
            CancelModalButtonText = "Cancel";
        }

        /// <summary>
        /// This only calls the base, so cancel behaves exactly as in ModalViewModelBase.
        /// </summary>
        public override void CancelModal()
        {
            base.CancelModal();
        }

        public override void AcceptModal()
        {
            if (ValidatePassword())
            {
                // The task source is completed and then nulled, so the first accepted password is
                // final. Later accepts still validate and dismiss the keyboard but leave the
                // result unchanged.
                if (_taskCompletionSource != null)
                {
                    ModalClosedCleanly = true;
                    _taskCompletionSource.SetResult(_newPassword);
                    _taskCompletionSource = null;
                }
                DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
            }
        }

        private bool ValidatePassword()
        {
            // Both fields null or both empty count as a match here, and the emptiness check below
            // then rejects them.
            if (NewPassword != ConfirmPassword)
            {
                DialogService.PresentOKAlert("Invalid Password", "The two passwords you entered must match.", "Ok");
                return false;
            }

            if (string.IsNullOrEmpty(NewPassword) || string.IsNullOrEmpty(ConfirmPassword))
            {
                DialogService.PresentOKAlert("Invalid Password", "All fields are mandatory.", "Ok");
                return false;
            }

            // This is the same rule as in ChangePasswordVM: at least one uppercase letter, one
            // digit and one lowercase letter, with eight characters minimum. For example,
            // "Password1" passes, but "password1" fails.
            var newPasswordString = $@"^(?=.*[A-Z])(?=.*[0-9])(?=.*[a-z]).{{8,}}$";
            var valid = Regex.IsMatch(NewPassword, newPasswordString);

            if(valid == false)
            {
                DialogService.PresentOKAlert("Invalid Password", "The password you entered does not meet the password complexity rule. Please click the help button to review password rules.", "Ok");
                return false;
            }

            return true;
        }

    }
}
