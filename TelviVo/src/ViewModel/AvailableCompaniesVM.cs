/*
 * Lets the user pick one of several company instances and log into it. A tap on an item runs
 * LoginToCompanyAsync through CompanyTappedCommand. That method stores the chosen instance id,
 * checks network access against whether the instance's data is already loaded, and then logs in on
 * a background task. It then branches on the LoginStatus result: sync or load data and open the
 * main page, or go back to the login page with an alert, a reset-password message or a
 * session-timeout modal. The IsRunning flag keeps a second tap from starting an overlapping login
 * while one is in progress.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class AvailableCompaniesVM : ViewModelBase
    {
        /// <summary>
        /// True while a login started by this view model is in progress; while it is set, further
        /// taps skip the login.
        /// </summary>
        private bool _isRunning;
        private List<AvailableInstance> _companyList;

        /// <summary>
        /// Credentials passed to the three-argument constructor; when null or whitespace, login
        /// uses the email and password stored in the session instead.
        /// </summary>
        private string _email { get; set; }
        private string _password { get; set; }

        public bool IsRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; NotifyPropertyChanged("IsRunning"); }
        }

        public List<AvailableInstance> CompanyList
        {
            get { return _companyList; }
            set { _companyList = value; NotifyPropertyChanged("CompanyList"); }
        }

        /// <summary>
        /// Each read of this property builds a new Command, and every one of them wraps
        /// LoginToCompanyAsync with the tapped AvailableInstance as its parameter.
        /// </summary>
        public ICommand CompanyTappedCommand
        {
            get
            {
                Action<AvailableInstance> action = LoginToCompanyAsync;
                Command<AvailableInstance> cmd = new Command<AvailableInstance>(action);
                return cmd;
            }
        }

        public AvailableCompaniesVM(List<AvailableInstance> companyList)
        {
            // Sets the field directly, so no CompanyList change notification is raised during
            // construction.
            this._companyList = companyList;
        }

        /// <summary>
        /// Chains to the list-only constructor, then keeps the credentials as login overrides.
        /// </summary>
        public AvailableCompaniesVM(List<AvailableInstance> companyList, string email, string password) : this(companyList)
        {
            _email = email;
            _password = password;
        }

        /// <summary>
        /// Being async void, callers cannot await it, and any failure while setting or saving the
        /// property is swallowed.
        /// </summary>
        public async void SaveTasInstanceId(AvailableInstance selectedCompany)
        {
            try
            {
                //Update current TAS Instance ID with the newly selected instance
                Application.Current.Properties["TASInstanceId"] = selectedCompany.InstanceId;
                // The in-memory property is set before this save, so later reads in this session
                // already see the new id even while the save is pending.
                await Application.Current.SavePropertiesAsync();
            }
            catch (Exception) { }
        }

        private async void LoginToCompanyAsync(AvailableInstance selectedCompany)
        {
            // Records whether this call set IsRunning, so only that call clears it in the finally
            // block.
            bool startedLogin = false;
            try
            {
                // Runs before the IsRunning check and is not awaited, so every tap updates the
                // stored instance id and the login continues while the save completes.
                SaveTasInstanceId(selectedCompany); //Update current TAS instance ID with the newly selected instance

                if (IsRunning == false)
                {
                    IsRunning = true;
                    startedLogin = true;

                    // Logging in offline is allowed only when the instance's data was already
                    // loaded locally.
                    if (!UoW.Admins.ConnectedToNetwork() && !selectedCompany.IsLoaded) //No net connection and instance data is not loaded
                    {
                        DialogService.PresentOKAlert("No Network Connection",
                            $"Unable to load {selectedCompany.CompanyName} data. You must be connected to login to {selectedCompany.CompanyName} for the first time.",
                            "Ok");

                        // Returning still runs the finally block, which clears IsRunning and hides
                        // any loading indicator.
                        return;
                    }

                    // The login and data loading run off the calling thread; exceptions thrown
                    // inside come back through this await to the catch below.
                    await Task.Run(async () =>
                    {
                        DialogService.ShowLoading("Logging In", "Please Wait", showLoading: false);

                        // The constructor credentials win when present; for example, an empty
                        // _email falls back to SqlUoW.Sessions.Email.
                        LoginStatus loginStatus = UoW.Admins.Login(selectedCompany.Username,
                                                                    selectedCompany.ApiUrl,
                                                                    selectedCompany.CompanyId,
                                                                    email: !string.IsNullOrWhiteSpace(_email) ? _email : SqlUoW.Sessions.Email,
                                                                    password: !string.IsNullOrWhiteSpace(_password) ? _password : SqlUoW.Sessions.Password,
                                                                    skipUserPermissions: false);

                        switch (loginStatus)
                        {
                            case LoginStatus.Success:
                                // DateTimeOffset.MinValue marks a user with no recorded sync,
                                // which forces the full-load branch.
                                var lastSync = SqlUoW.Users.GetLastSyncDateForUser();

                                // A session, loaded instance data and a real last sync date are
                                // all needed to offer an optional sync; otherwise the data is
                                // loaded in full.
                                if (SqlUoW.Sessions.SessionExists() && selectedCompany.IsLoaded && lastSync != DateTimeOffset.MinValue)
                                {
                                    if (UoW.Admins.ConnectedToNetwork()) //If online, check for updated data
                                    {
                                        // Cleared so the stored refresh time does not survive into
                                        // the new login.
                                        Application.Current.Properties.Remove("LastRefreshTime");
                                        //Convert lastSync from UTC to local time for proper display
                                        var localTime = DependencyService.Get<IDateTimeLocalization>();
                                        lastSync = localTime.GetLocalizedDateTime(lastSync.UtcDateTime);

                                        // When the alert returns true, local changes are uploaded
                                        // and then data is reloaded; otherwise only a short
                                        // loading screen is shown.
                                        if (await DialogService.PresentOKCancelAlert(
                                           "Synchronize Data",
                                            string.Format("Would you like to synchronize data for {0}?" +
                                            "\n\nThe last successful sync was performed on {1} at {2}.",
                                            selectedCompany.CompanyName,
                                            lastSync.ToLocalTime().ToString(DateTimeConverter.DateFormatConversion()),
                                            lastSync.ToLocalTime().ToString(DateTimeConverter.TimeFormatConversion())),
                                            "No",
                                            "Yes"))
                                        {
                                            DialogService.ShowLoading("Synchronizing", "Please Wait");

                                            // Upload runs before the load so pending local changes
                                            // are sent before data is reloaded.
                                            await UoW.Synchronizes.UploadDataAsync(true);
                                            await UoW.Synchronizes.LoadDataAsync(isSync: false);
                                        }
                                        else
                                        {
                                            DialogService.ShowLoading("Loading...", "Please Wait");

                                            await Task.Delay(250); //Show loading for a bit
                                        }
                                    }

                                    // Reached online or offline; offline it opens the main page
                                    // with the existing local data and no sync prompt.
                                    NavigationService.SetRoot(new MainPageViewModel(), false);
                                }
                                else
                                {
                                    // First load for this instance or user, so the data is loaded
                                    // without asking.
                                    DialogService.SetTitleAndMessage("Synchronizing", "");

                                    await UoW.Synchronizes.LoadDataAsync(isSync: false);

                                    NavigationService.SetRoot(new MainPageViewModel(), false);
                                }

                                break;
                            // The login page becomes the root before the alert, so the alert shows
                            // over it.
                            case LoginStatus.InvalidCredentials:
                                NavigationService.SetRoot(new LoginPageViewModel());

                                DialogService.PresentOKAlert("Invalid Login",
                                    "The credentials entered are invalid. Verify that your email and password are correct and try logging in again.",
                                    "Ok");

                                break;
                            case LoginStatus.NoConnection:
                                DialogService.PresentOKAlert("Login Error",
                                    "No connection available, unable to log into the selected instance.",
                                    "Ok");

                                NavigationService.SetRoot(new LoginPageViewModel());

                                break;
                            case LoginStatus.ResetPassword:
                                // UserGroupId.Value throws when the session has no group id; that
                                // exception reaches the catch below and shows the generic login
                                // error.
                                var resetPasswordInfoDTO = new ResetPasswordInfoDTO()
                                {
                                    CompanyId = selectedCompany.CompanyId,
                                    CompanyUrl = selectedCompany.ApiUrl,
                                    Password = _password,
                                    ResetToken = SqlUoW.Sessions.ResetToken,
                                    UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                                    Eamil = SqlUoW.Sessions.Email
                                };

                                NavigationService.SetRoot(new LoginPageViewModel());

                                // Sent after the root is reset, so the reset-password flow starts
                                // from the login page.
                                MessagingCenter.Send(App.Instance, "App:ResetPassord", resetPasswordInfoDTO);

                                break;
                            case LoginStatus.SessionExpired:
                                // The timeout modal is queued on the main thread and not awaited,
                                // so the finally block can clear IsRunning before the modal
                                // appears.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Task.Delay(100);

                                    await ModalService.SessionTimeOut();

                                    return;
                                });

                                break;
                            default:
                                // Any other status becomes a generic exception and is reported
                                // like any other login failure.
                                throw new Exception();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // The error is recorded both in App Center Crashes and in the local log before the
                // user sees an alert.
                var temp = new Dictionary<string, string> { { "Analytics Message", "Exception in AvailableCompaniesVM:OnItemSelected." } };
                Crashes.TrackError(ex, temp);
                UoW.Logs.LogMessage(new LogDTO { Ex = ex, Message = "Exception in AvailableCompaniesVM:OnItemSelected" });

                DialogService.PresentOKAlert("Login Error",
                    "An error was encountered while logging in, unable to log into the selected company.",
                    "Ok");
            }
            finally
            {
                // Reset only by the call that started the login, so that a later tap can start a new login.
                if (startedLogin)
                {
                    IsRunning = false;
                    // Also hides the loading indicator shown inside the background task, whichever
                    // branch ran.
                    DialogService.HideLoading();
                }
            }
        }
    }
}
