/*
 * A modal form that collects the current, new and confirmation passwords. On accept, it resolves
 * the modal's pending task with the message returned by UoW.UserGroups.ValidatePasswordComplexity.
 * AcceptModal shows a loading indicator and runs the local checks in ValidatePassword. Only when
 * those pass does it await the data-layer call and complete the task with its result. Cancel
 * handling is inherited unchanged from ModalViewModelBase.
 */
using System;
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
    public class ChangePasswordVM : ModalViewModelBase<string>
    {
        private string _currentPassword;
        private string _newPassword;
        private string _confirmPassword;

        public string CurrentPassword
        {
            get { return _currentPassword; }
            set
            {
                _currentPassword = value;
                NotifyPropertyChanged(nameof(CurrentPassword));
            }
        }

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

        public ChangePasswordVM()
        {
            AcceptModalButtonText = "Submit";
            CancelModalButtonText = "Cancel";
        }

        /// <summary>
        /// Because this is async void, an exception from the awaited call does not reach the
        /// caller. The task source is completed and then nulled, so a second accept after success
        /// leaves the result unchanged.
        /// </summary>
        public override async void AcceptModal()
        {
            DialogService.ShowLoading("Changing Password", "Please Wait");
            if (ValidatePassword())
            {
                // All three raw field values are passed on. The returned message becomes the
                // modal's result whatever its content, so the code awaiting the modal has to
                // interpret it.
                string message = await UoW.UserGroups.ValidatePasswordComplexity(_currentPassword, _newPassword, _confirmPassword);
                if (_taskCompletionSource != null)
                {
                    ModalClosedCleanly = true;
                    _taskCompletionSource.SetResult(message);
                    _taskCompletionSource = null;
                }
                DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, with one alert each. The match check
        /// runs first, so two empty new fields are equal, pass it, and are then caught by the
        /// emptiness check.
        /// </summary>
        private bool ValidatePassword()
        {
            if (NewPassword != ConfirmPassword)
            {
                DialogService.PresentOKAlert("Invalid Password", "The two passwords you entered must match.", "Ok");
                return false;
            }

            if (string.IsNullOrEmpty(NewPassword) || string.IsNullOrEmpty(ConfirmPassword) || string.IsNullOrEmpty(CurrentPassword))
            {
                DialogService.PresentOKAlert("Invalid Password", "All fields are mandatory.", "Ok");
                return false;
            }

            // The lookaheads require at least one uppercase letter, one digit and one lowercase
            // letter, and .{8,} requires eight or more characters. The doubled braces escape the
            // interpolated string. For example, "Abcdefg1" matches, but "abcdefg1" fails because
            // it has no uppercase letter.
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
