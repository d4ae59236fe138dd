/*
 * Drives the login screen: it checks the typed email and password, percent-encodes the password
 * and asks the server for the instances linked to the email. Depending on how many come back, it
 * logs in directly, hands off to a company picker, or shows an error. A successful login saves the
 * instance id and username in Application.Current.Properties, can upload and download data, and
 * makes the main page the root. A ResetPassword answer is sent as an "App:ResetPassord" message
 * that this view model subscribes to; the handler asks for a new password, stores it and logs in
 * again. The forgot-password flow finds the instances for an email and asks the server to send a
 * reset email.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using TelviVo.Services;
using TelviVo.DataAccess;
using TelviVo.DataModel.MobileEntities;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.TransferObjects;
using TelviVo.DataModel.Enum;
using TelviVo.DataAccess.Model;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Enums;
using System.Text;
using System.Threading.Tasks;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Login page view model.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Id of the company to log straight into when the email has several instances. 0 means
        /// none is chosen, and only a completed password reset sets it.
        /// </summary>
        private int _companyId;
        private string _email;
        private string _password;
        private string _message;
        private bool _isEnabled;
        private bool _isResetVisible;
        private bool _isPasswordVisible;
        private string _imageSource;
        /// <summary>
        /// Characters that UrlEncode replaces with percent escapes; all other characters pass
        /// through unchanged.
        /// </summary>
        private static readonly string reservedCharacters = "!*'();:@&=+$,/?%#[]-";
        /// <summary>
        /// Static, so every instance shares it. A login page created during a reset sees the same
        /// flag, and only one password-change prompt runs at a time.
        /// </summary>
        private static bool _isProcessing;

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                NotifyPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Percent-encoded form of Password, set in OnLoginTapped and used for the instance lookup,
        /// the company picker and Login.
        /// </summary>
        private String EncodedPassword { get; set; }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                NotifyPropertyChanged(nameof(Password));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                NotifyPropertyChanged(nameof(Message));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                NotifyPropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsResetVisible
        {
            get => _isResetVisible;
            set
            {
                _isResetVisible = value;
                NotifyPropertyChanged(nameof(IsResetVisible));
            }
        }

        /// <summary>
        /// Assigned from the platform in the constructor and raises no change notification, so
        /// bindings only see that first value.
        /// </summary>
        public string LoginTextColor { get; set; }

        public string EyeIconTintColor { get; set; }

        /// <summary>
        /// Gets the login tapped command.
        /// </summary>
        /// <value>The login tapped command.</value>
        public ICommand LoginTappedCommand => new Command(OnLoginTapped);

        /// <summary>
        /// Gets the forgot password tapped command.
        /// </summary>
        /// <value>The forgot password tapped command.</value>
        public ICommand ForgotPasswordTappedCommand => new Command(OnForgotPasswordTapped);

        /// <summary>
        /// Gets the password is visible command.
        /// </summary>
        /// <value>The password is visible command.</value>
        public ICommand PasswordIsVisibleCommand => new Command(ShowHidePassword);

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:TelviVo.ViewModel.LoginPageViewModel"/>
        /// is password visible.
        /// </summary>
        /// <value><c>true</c> if is password visible; otherwise, <c>false</c>.</value>
        public bool IsPasswordVisible
        {
            get => _isPasswordVisible;
            set
            {
                _isPasswordVisible = value;
                NotifyPropertyChanged(nameof(IsPasswordVisible));
            }
        }

        /// <summary>
        /// Gets or sets the source of the image.
        /// </summary>
        /// <value>The image source.</value>
        public string ImageSource
        {
            get => _imageSource;
            set
            {
                _imageSource = value;
                NotifyPropertyChanged(nameof(ImageSource));
            }
        }

        /// <summary>
        /// Starts with the form enabled, the password hidden with the matching eye icon and no
        /// company chosen. It subscribes to reset messages before filling in a saved username.
        /// </summary>
        public LoginPageViewModel()
        {
            // Text and eye icon are black on iOS and white on every other platform.
            LoginTextColor = Device.RuntimePlatform == DataModel.Enum.OperatingSystem.iOS ? "Black" : "White";
            EyeIconTintColor = Device.RuntimePlatform == DataModel.Enum.OperatingSystem.iOS ? "Black" : "White";
            IsEnabled = true;
            IsResetVisible = true;
            IsPasswordVisible = false;
            _companyId = 0;
            ImageSource = "password.png";
            SubscribeToMessages();
            checkForStoredCredentials();
            // The permission check runs on a background thread. Without location access the user
            // is told and the application is closed.
            Task.Run(() =>
            {
                if (!DependencyService.Get<IGrantLocationPermission>().HasLocationPermission())
                {
                    NotificationService.DialogService.PresentOKAlert("Location Required", "Location access is requred for this application to run correctly", "Ok");
                    DependencyService.Get<ICloseApplication>().Close();
                }
            });
        }

        /// <summary>
        /// The indexer throws when "Username" was never saved, for example on first launch, and a
        /// non-string value fails the cast. Both cases end in the empty catch and leave Email
        /// unchanged.
        /// </summary>
        private void checkForStoredCredentials()
        {
            try
            {
                // Only the username is kept on the device; the password is typed again.
                string username = (string)Application.Current.Properties["Username"];

                if (username != null)
                {
                    Email = username;
                }
            }
            catch (Exception ex)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Runs the default constructor first, then shows the given message on the page.
        /// </summary>
        public LoginPageViewModel(string message) : this()
        {
            Message = message;
        }

        /// <summary>
        /// Flips the backing fields directly and raises both notifications together on the main
        /// thread, so the field's visibility and the icon change at once. The icon is
        /// "passwordoff.png" while the password is shown.
        /// </summary>
        private void ShowHidePassword()
        {
            _isPasswordVisible = !_isPasswordVisible;
            _imageSource = _isPasswordVisible ? "passwordoff.png" : "password.png";
            Device.BeginInvokeOnMainThread(() =>
            {
                NotifyPropertyChanged(nameof(IsPasswordVisible));
                NotifyPropertyChanged(nameof(ImageSource));
            });
        }

        /// <summary>
        /// Clears the shared _isProcessing flag so this page can show the reset prompt, then
        /// registers ResetPassword for "App:ResetPassord" messages sent from App.
        /// </summary>
        private void SubscribeToMessages()
        {
            _isProcessing = false;
            MessagingCenter.Subscribe<App, ResetPasswordInfoDTO>
            (
                this,
                "App:ResetPassord",
                ResetPassword
            );
        }

        /// <summary>
        /// While a prompt is being handled, _isProcessing makes later messages do nothing, so a
        /// second prompt cannot open. The new password is used only when the "Change Password"
        /// choice returns true and the modal gives back a non-blank password.
        /// </summary>
        private async void ResetPassword(App sender, ResetPasswordInfoDTO info)
        {
            if (!_isProcessing)
            {
                _isProcessing = true;
                if (await NotificationService.DialogService.PresentOKCancelAlert("Password Expired",
                    "Your Password needs to be changed at this time.", "", "Change Password"))
                {
                    // The modal runs on the main thread. _isProcessing is cleared at the end of
                    // this block whether the password was changed, rejected by the server or left
                    // blank.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var password = await ModalService.ResetPassword();
                        if (!String.IsNullOrWhiteSpace(password))
                        {
                            var response = UoW.UserGroups.SetPassword(info.UserGroupId, password, info.ResetToken, info.CompanyUrl);
                            if (response)
                            {
                                // These fields are written without change notification.
                                // OnLoginTapped reads them back through Email and Password, and
                                // the non-zero _companyId makes it log straight into this company
                                // even when the email has several instances.
                                _email = info.Eamil;
                                _password = password;
                                _companyId = info.CompanyId;
                                // The local user record gets the new password so it matches the
                                // server.
                                SqlUoW.Users.UpdateUserPassword(info.UserGroupId, info.CompanyId, password);
                                SqlUoW.Sessions.Delete();
                                if (SqlUoW.Sessions.SessionExists())
                                {
                                    SqlUoW.Sessions.Password = password;
                                }
                                // Logs in again with the new credentials, repeating validation and
                                // the instance lookup.
                                OnLoginTapped();
                            }
                            else
                            {
                                NotificationService.DialogService.PresentOKAlert("Password Reset",
                                    "Unable to change password. Try again later", "Ok");
                            }
                        }
                        _isProcessing = false;
                    });
                }
            }
        }

        /// <summary>
        /// URLs the encode.
        /// </summary>
        /// <returns>The encode.</returns>
        /// <param name="value">Value.</param>
        public static string UrlEncode(string value)
        {
            // Each character found in reservedCharacters becomes "%" plus two uppercase hex digits
            // of its code, so "a&b" becomes "a%26b". Every other character, including letters and
            // spaces, is copied as is. A null value throws in the foreach.
            var sb = new StringBuilder();

            foreach (char c in value)
            {
                var index = reservedCharacters.IndexOf(c);
                if (index == -1)
                {
                    sb.Append(c);
                }
                else
                {
                    // '%' itself is reserved, so "50%" becomes "50%25" and a literal percent sign
                    // cannot be mistaken for an escape.
                    sb.AppendFormat("%{0:X2}", (int)c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Raises the login tapped event.
        /// </summary>
        protected async void OnLoginTapped()
        {
            // IsEnabled doubles as a busy flag, so a second tap during a login returns here.
            // Validation failures show their own alert before returning.
            if (!IsEnabled || !ValidateCredentials())
                return;

            IsEnabled = false;
            Message = "";

            // Trim the email because android adds a space(s) at the end for some reason
            Email = Email.Trim();

            // Encoded once here and reused for every server call of this attempt; Password itself
            // stays plain.
            EncodedPassword = UrlEncode(Password);
            try
            {
                // The whole exchange runs on a background task and is awaited. An exception from
                // the lookup or from LoginToCompanyAsync, including its default case, reaches the
                // catch below.
                await Task.Run(async () =>
                {
                    NotificationService.DialogService.ShowLoading("Loading Companies", "Please Wait", false);

                    var companyList = await UoW.Admins.GetAvailableStiInstances(Email, EncodedPassword);

                    // An empty list has two possible causes, so the network state picks the
                    // message. Offline means there is no connection; online means the credentials
                    // were rejected.
                    if (companyList.Count == 0)
                    {
                        if (!UoW.Admins.ConnectedToNetwork())
                        {
                            NotificationService.DialogService.PresentOKAlert("Login Error",
                                "No internet connection, verify that you are connected to the internet and try logging in again.", "Ok");
                        }
                        else
                        {
                            NotificationService.DialogService.PresentOKAlert("Invalid Login",
                                "The credentials entered are invalid. Verify that your email and password are correct and try logging in again", "Ok");
                        }
                    }
                    else if (companyList.Count == 1)
                    {
                        // Drops the previous login time first. SaveLastLoginInfo writes a new one
                        // only after LoginToCompanyAsync returns without throwing.
                        Application.Current.Properties.Remove("LastLoginTime");
                        await LoginToCompanyAsync(companyList[0]);
                        SaveLastLoginInfo(Email, Password);
                    }
                    else
                    {
                        // If _companyId == 0 then the user has not already selected a company,
                        // so take them to Available Compnies page and let them select one
                        if (_companyId == 0)
                        {
                            // Hands the instance list, email and encoded password to the company
                            // picker, which becomes the root page; this method logs into nothing
                            // in this case.
                            NavigationService.SetRoot(new AvailableCompaniesVM(companyList, Email, EncodedPassword), true);
                        }
                        else
                        {
                            await LoginToCompanyAsync(companyList.FirstOrDefault(x => x.CompanyId == _companyId));
                        }
                        SaveLastLoginInfo(Email, Password);
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure is sent to App Center Crashes with a fixed message, written to the
                // app log and shown as a generic login error.
                Dictionary<string, string> analyticsParameters = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in LoginPageViewModel OnLoginTapped method." }
                };

                Crashes.TrackError(ex, analyticsParameters);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Ex = ex,
                    Message = $"Exception in LoginPageViewModel OnLoginTapped method."
                });

                NotificationService.DialogService.PresentOKAlert("Login Error",
                                "An error was encountered while logging in. Please make sure that your user name and password are correct then try again.", "Ok");
            }
            finally
            {
                // Runs on every outcome, re-enabling the form and hiding the loading dialog.
                IsEnabled = true;
                NotificationService.DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Records the login time and username and deletes any saved "Password" entry, so only the
        /// username remains for checkForStoredCredentials. Callers do not await it, and save errors
        /// are ignored.
        /// </summary>
        public async void SaveLastLoginInfo(string username, string password)
        {
            try
            {
                Application.Current.Properties["LastLoginTime"] = DateTime.Now;
                Application.Current.Properties["Username"] = username;
                Application.Current.Properties.Remove("Password");
                await Application.Current.SavePropertiesAsync();
            }
            catch (Exception ex)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Stores the selected instance id under "TASInstanceId". Because it is async void,
        /// LoginToCompanyAsync carries on before the save finishes, and failures are ignored.
        /// </summary>
        public async void SaveTasInstanceId(AvailableInstance selectedCompany)
        {
            try
            {

                Application.Current.Properties["TASInstanceId"] = selectedCompany.InstanceId;
                await Application.Current.SavePropertiesAsync();
            }
            catch (Exception ex)
            {
                // Do nothing
            }
        }

        private async Task LoginToCompanyAsync(AvailableInstance company)
        {
            NotificationService.DialogService.SetTitleAndMessage("Logging In", "");

            SaveTasInstanceId(company);
            // Login receives the instance's own username, API URL and company id together with the
            // typed email and the encoded password.
            LoginStatus result = UoW.Admins.Login(company.Username, company.ApiUrl, company.CompanyId, Email, EncodedPassword, false);
            switch (result)
            {
                case LoginStatus.Success:
                    DateTimeOffset lastSuccessfulSyncDateUtc = SqlUoW.Users.GetLastSyncDateForUser();
                    // Counts this company's data as already on the device only when a session
                    // exists, the instance reports IsLoaded and a sync has been recorded; MinValue
                    // means no sync. Otherwise the else branch downloads data before showing the
                    // main page.
                    if (SqlUoW.Sessions.SessionExists() && company.IsLoaded && ((lastSuccessfulSyncDateUtc != DateTimeOffset.MinValue)))
                    {
                        if (UoW.Admins.ConnectedToNetwork())
                        {
                            var sqlUser = SqlUoW.Users.GetByUserGroupId(SqlUoW.Sessions.UserGroupId.Value);

                            // The stored sync time goes through the platform localization service
                            // and is then formatted as a local date and time for the prompt.
                            lastSuccessfulSyncDateUtc = (DateTimeOffset)DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(lastSuccessfulSyncDateUtc.UtcDateTime);
                            // The user is asked only when the local user record says the company
                            // is loaded; otherwise the sync goes ahead without a prompt.
                            var syncDataResult = sqlUser.CompanyIsLoaded
                                ? await NotificationService.DialogService.PresentOKCancelAlert("Synchronize Data",
                                $"Would you like to synchronize data for {company.CompanyName}?\n\nThe last successful sync was performed on " +
                                $"{lastSuccessfulSyncDateUtc.ToLocalTime().ToString(DateTimeConverter.DateFormatConversion())} at " +
                                $"{lastSuccessfulSyncDateUtc.ToLocalTime().ToString(DateTimeConverter.TimeFormatConversion())}.", "No", "Yes")
                                : true;

                            if (syncDataResult)
                            {
                                NotificationService.DialogService.ShowLoading("Synchronizing", "Please Wait", false);
                                // Upload and load are both awaited in this order, so the main page
                                // appears only after both finish.
                                await UoW.Synchronizes.UploadDataAsync(true);
                                await UoW.Synchronizes.LoadDataAsync(false);
                            }

                            NotificationService.DialogService.ShowLoading("Loading...", "Please Wait", false);
                            
                            // The "Loading..." dialog stays up for 250 ms before the main page
                            // replaces the root.
                            await Task.Delay(250);
                        }

                        // Removes Back chevron in Navigation Bar
                        NavigationService.SetRoot(new MainPageViewModel(), false);
                    }
                    else
                    {
                        NotificationService.DialogService.SetTitleAndMessage("Synchronizing", "");
                        await UoW.Synchronizes.LoadDataAsync(false);
                        // Removes Back chevron in Navigation Bar
                        NavigationService.SetRoot(new MainPageViewModel(), false);
                    }
                    break;
                case LoginStatus.InvalidCredentials:
                // An Error status shows the same alert as rejected credentials.
                case LoginStatus.Error:
                    NotificationService.DialogService.PresentOKAlert("Invalid Login",
                                "The credentials entered are invalid. Verify that your email address and password are correct then try logging in again.", "Ok");
                    break;
                case LoginStatus.NoConnection:
                    NotificationService.DialogService.PresentOKAlert("Login Error",
                                "No connection available, unable to log into the selected instance.", "Ok");
                    break;
                case LoginStatus.ResetPassword:
                    // If the last page is not a login page, a new login page becomes the root. Its
                    // constructor subscribes to the reset message sent below.
                    if(NavigationService.GetLastPage().BindingContext.GetType() != typeof(LoginPageViewModel))
                    {
                        NavigationService.SetRoot(new LoginPageViewModel());
                    }
                    // The reset details come from the current session plus the company's id and
                    // API URL.
                    ResetPasswordInfoDTO info = new ResetPasswordInfoDTO
                    {
                        CompanyId = company.CompanyId,
                        CompanyUrl = company.ApiUrl,
                        Password = _password,
                        ResetToken = SqlUoW.Sessions.ResetToken,
                        UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                        Eamil = SqlUoW.Sessions.Email
                    };
                    // Cleared before sending so a flag left set earlier cannot block this prompt.
                    // The message reaches every subscribed login page, and the shared flag lets
                    // only the first one show the prompt.
                    _isProcessing = false;
                    MessagingCenter.Send<App, ResetPasswordInfoDTO>(App.Instance, "App:ResetPassord", info);
                    break;
                default:
                    // Any other status throws, and the catch in OnLoginTapped turns it into the
                    // generic login error alert.
                    throw new Exception();
            }
        }

        /// <summary>
        /// Validates the credentials.
        /// </summary>
        /// <returns><c>true</c>, if credentials was validated, <c>false</c> otherwise.</returns>
        private bool ValidateCredentials()
        {
            // Email is trimmed for this check because OnLoginTapped trims it only after validation
            // passes. Whitespace-only input fails.
            if (String.IsNullOrWhiteSpace(Email) ||
                    !EmailService.EmailAddressIsValid(Email.Trim()))
            {
                NotificationService.DialogService.PresentOKAlert("Invalid Login",
                    "Please enter a valid email address.", "Ok");
                return false;
            }

            // A password of only whitespace counts as missing.
            if (String.IsNullOrWhiteSpace(Password))
            {
                NotificationService.DialogService.PresentOKAlert("Invalid Login",
                    "Please enter your password.", "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Raises the forgot password tapped event.
        /// </summary>
        private async void OnForgotPasswordTapped()
        {
            // Resetting needs the network; without it only an alert is shown.
            if (UoW.Admins.ConnectedToNetwork())
            {
                // If the modal returns a blank or null address, the flow ends without a message.
                var emailAddress = await ModalService.ForgotPassword();

                if (!String.IsNullOrWhiteSpace(emailAddress))
                {
                    // Instances are looked up by email alone, with an empty password.
                    var companyList = await UoW.Admins.GetAvailableStiInstances(emailAddress, "");

                    if (companyList.Count == 1)
                    {
                        SendForgotPasswordEmail(companyList[0], emailAddress);
                    }
                    else if (companyList.Count > 1)
                    {
                        // With several instances the user picks one; a null result sends nothing.
                        var company = await ModalService.SelectCompany(companyList);

                        if (company != null)
                        {
                            SendForgotPasswordEmail(company, emailAddress);
                        }
                    }
                    else
                    {
                        NotificationService.DialogService.PresentOKAlert("Error", "Email \"" + emailAddress + "\" is not associated to any known company. Please check the spelling.", "Ok");
                    }
                }
            }
            else
            {
                NotificationService.DialogService.PresentOKAlert("No Network Connection",
                    "Your device must be connected to a network to reset your password.", "Ok");
            }
        }

        /// <summary>
        /// Sends the forgot password email.
        /// </summary>
        /// <param name="company">Company.</param>
        /// <param name="emailAddress">Email address.</param>
        private void SendForgotPasswordEmail(AvailableInstance company, string emailAddress)
        {
            // Double quotes are stripped from the server's reply before it is compared with "Email
            // Sent". Any other text is shown to the user as the error.
            var result = UoW.UserGroups.ForgotPassord(emailAddress, company.ApiUrl).Replace("\"", "");

            if (result == "Email Sent")
            {
                NotificationService.DialogService.PresentOKAlert(result,
                    "An email was sent to " + emailAddress + ", please follow instructions to reset password.", "Ok");
            }
            else
            {
                NotificationService.DialogService.PresentOKAlert("Error", result, "Ok");
            }
        }

        /// <summary>
        /// Unsubscribes so a discarded login page no longer handles reset messages.
        /// </summary>
        public override void CleanupPage()
        {
            base.CleanupPage();
            MessagingCenter.Unsubscribe<App, ResetPasswordInfoDTO>(this, "App:ResetPassord");
        }
    }
}
