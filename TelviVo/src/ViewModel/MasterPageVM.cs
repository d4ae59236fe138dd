/*
 * Backs the app's side menu. It exposes menu labels, visibility flags and one command per menu
 * entry, and each command hides the sidebar before it shows a dialog, pushes a page, runs a sync
 * or resets the navigation root. The constructor subscribes to three MessagingCenter messages that
 * keep the work-order, Galralin-data and scan-button flags current. CleanupPage removes those
 * subscriptions, so it must run when the page is torn down. Most commands share the one
 * _commandIsRunning flag, which lets only one of them run at a time and is cleared in each finally
 * block. Failures go both to App Center Crashes and to the local log through UoW.Logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.DataAccess.Repository;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.Services;
using TelviVo.View;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Menu entries come in pairs of a fixed label property and a command property, and the view
    /// binds to both.
    /// </summary>
    public class MasterPageVM : ViewModelBase
    {
        private bool _scanButtonVisible;

        /// <summary>
        /// Holds the last sidebar payload sent by ModuleContentVM. It is null when no module or
        /// content is open. WorkOrderManager passes its Module and ModuleContent to the work order
        /// modal.
        /// </summary>
        private WorkOrderSidebarDTO _workOrderInfo;

        /// <summary>
        /// Busy flag shared by most menu commands. Each command checks it first, sets it to true
        /// and clears it in finally. It is a plain bool that is read and written without a lock.
        /// </summary>
        private bool _commandIsRunning { get; set; }

        /// <summary>
        /// Set from the SearchCardVM message after a sync. It raises change notification so the
        /// bound scan button shows or hides.
        /// </summary>
        public bool ScanButtonVisible
        {
            get { return _scanButtonVisible; }
            set
            {
                _scanButtonVisible = value;
                NotifyPropertyChanged("ScanButtonVisible");
            }
        }

        /// <summary>
        /// Read from the stored session on every access, not cached. PreviewSurvey checks it before
        /// anything else.
        /// </summary>
        public bool UserIsAdmin
        {
            get { return SqlUoW.Sessions.UserIsAdmin(); }
        }

        public string MenuTitle
        {
            get { return "GeoSpatial Inspection InSite™"; }
        }

        public MasterPageVM()
        {
            // Subscriptions registered here stay in place until CleanupPage calls
            // UnsubscribeToMessages.
            SubscribeToMessages();
            ScanBarcodeCommand = new Command(ScanBarcodeAsync);
            // Read once at construction. The property has no change notification, so a later
            // change to the stored admin info does not reach bindings unless the view model is
            // built again.
            IsCompanyAdminInfoAvalaible = SqlUoW.CompanyAdminInfo.CompanyAdminInfoExists();
        }

        void SubscribeToMessages()
        {
            // A payload missing either its module or its content clears the work-order state.
            // Otherwise the payload is kept for WorkOrderManager.
            MessagingCenter.Subscribe<ModuleContentVM, WorkOrderSidebarDTO>(this, "ModuleContentVM:ToggleWorkOrderSidebar", (sender, value) =>
            {
                if (value.Module == null || value.ModuleContent == null)
                {
                    IsWorkOrderAvailable = false;
                    _workOrderInfo = null;
                    return;
                }

                _workOrderInfo = value;

                // Flattens the tabs of every layout of the module. Example: layouts with tabs
                // [Info] and [Info, WorkOrders] give three tabs, one of the WorkOrders type, so
                // IsWorkOrderAvailable becomes true. With no such tab it becomes false.
                var modLayouts = value.Module.Module.ModuleLayouts.SelectMany(x => x.Tabs).ToList();
                IsWorkOrderAvailable = modLayouts.Any(x => x.TabTypeId == (int)DataModel.Enum.TabType.WorkOrders);
            });

            // The bool sent by the repository becomes IsGalralinDataLoaded directly.
            MessagingCenter.Subscribe<GalralinWorkOrderRepository, bool>(this, "GalralinWorkOrderRepository:GetFloors(Build)", (sender, value) =>
            {
                IsGalralinDataLoaded = value;
            });

            // Fired after a sync. The bool decides whether the scan button is visible.
            MessagingCenter.Subscribe<SearchCardVM, bool>(this, "MasterPageVM:UpdateScanButtonPermissionsAfterSync", (sender, value) =>
            {
                ScanButtonVisible = value;
            });           
        }

        /// <summary>
        /// Sender types and message names here must match those in SubscribeToMessages exactly, or
        /// the handlers stay registered.
        /// </summary>
        void UnsubscribeToMessages()
        {
            MessagingCenter.Unsubscribe<ModuleContentVM, WorkOrderSidebarDTO>(this, "ModuleContentVM:ToggleWorkOrderSidebar");
            MessagingCenter.Unsubscribe<GalralinWorkOrderRepository, bool>(this, "GalralinWorkOrderRepository:GetFloors(Build)");
            MessagingCenter.Unsubscribe<SearchCardVM, bool>(this, "MasterPageVM:UpdateScanButtonPermissionsAfterSync");
        }

        /// <summary>
        /// Removes this view model's subscriptions first, then runs the base cleanup.
        /// </summary>
        public override void CleanupPage()
        {
            UnsubscribeToMessages();

            base.CleanupPage();
        }

        private bool _isWorkOrderAvailable;
        /// <summary>
        /// Drives whether the Work Order entry shows. It is only set by the sidebar message
        /// handler.
        /// </summary>
        public bool IsWorkOrderAvailable
        {
            get { return _isWorkOrderAvailable; }
            set
            {
                _isWorkOrderAvailable = value;
                NotifyPropertyChanged("IsWorkOrderAvailable");
            }
        }

        private bool _isGalralinDataLoaded;
        public bool IsGalralinDataLoaded
        {
            get { return _isGalralinDataLoaded; }
            set
            {
                _isGalralinDataLoaded = value;
                NotifyPropertyChanged("IsGalralinDataLoaded");
            }
        }

        public string PreviewSurveyLabel
        {
            get { return "Preview Survey"; }
        }

        public ICommand PreviewSurveyCommand
        {
            // A new Command is built on every get. The busy flag lives on the view model, so the
            // guard still applies across those instances.
            get { return new Command(async () => { await PreviewSurvey();});}
        }

        /// <summary>
        /// Permission is checked before the busy flag, so a non-admin gets the alert even while
        /// another command is running.
        /// </summary>
        async Task PreviewSurvey()
        {
            if (!UserIsAdmin)
            {
                NotificationService.DialogService.PresentOKAlert("Preview Survey Error",
                    "You do not have sufficient permissions to access preview survey.", "Ok");
                return;
            }

            if (_commandIsRunning)
                return;

            try
            {
                if (!_commandIsRunning)
                {
                    _commandIsRunning = true;

                    // This return happens after the flag is set, and the finally block still
                    // clears it.
                    if (!UoW.Admins.ConnectedToNetwork())
                    {
                        NotificationService.DialogService.PresentOKAlert("Preview Survey Error",
                            "Preview survey is not available while the device is offline. Ensure that you are connected to the internet then try again.",
                            "Ok");
                        return;
                    }

                    // The loading indicator and the push run on a worker thread. Only hiding the
                    // sidebar is marshalled to the main thread.
                    await Task.Run(() =>
                    {
                        NotificationService.DialogService.ShowLoading("Loading...");

                        Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                        NavigationService.PushAsync(new PreviewSurveyListVM());                                                
                    });
                }
            }
            catch (Exception ex)
            {
                // Same pattern as every handler here: a tagged App Center error report plus a
                // local log entry carrying the exception.
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in Side Bar Menu PreviewSurvey Command.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in Side Bar Menu PreviewSurvey Command.",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string LogoutLabel
        {
            get { return "Logout"; }
        }

        public ICommand LogoutCommand
        {
            get { return new Command(async () => { await LoadLogoutCommand(); });}
        }

        /// <summary>
        /// Logs out only when the confirmation alert returns true and UoW.Admins.Logout() reports
        /// success. Otherwise only the busy flag changes.
        /// </summary>
        async Task LoadLogoutCommand()
        {
            if (_commandIsRunning)
                return;

            try
            {
                if (!_commandIsRunning)
                {
                    _commandIsRunning = true;

                    if (await NotificationService.DialogService.PresentOKCancelAlert("Logout",
                        "Are you sure you want to logout at this time?", "No", "Yes"))
                    {
                        if (UoW.Admins.Logout())
                        {
                            // Clears the stored login and refresh times from the application
                            // property store so they do not carry into the next session.
                            Xamarin.Forms.Application.Current.Properties.Remove("LastLoginTime");
                            Xamarin.Forms.Application.Current.Properties.Remove("LastRefreshTime");

                            // Hiding the sidebar is queued on the main thread before the
                            // navigation reset.
                            Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                            // Pops to root before the root is replaced with the login page; the cached pages
                            // go, so the next sign-in builds its own landing page and menu.
                            await NavigationService.PopToRootAsync(true);
                            NavigationService.SetRoot(new LoginPageViewModel());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception LogoutCommand");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception LogoutCommand",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string ChangeCompanyLabel
        {
            get { return "Change Company"; }
        }

        public ICommand ChangeCompanyCommand
        {
            get { return new Command(async () => { await LoadChangeCompany(); });}
        }

        /// <summary>
        /// Asks for confirmation, then reloads the instances available to the session's
        /// credentials. It switches to a company picker only when more than one instance exists.
        /// </summary>
        async Task LoadChangeCompany()
        {
            if (_commandIsRunning)
                return;

            try
            {
                if (!_commandIsRunning)
                {
                    _commandIsRunning = true;

                    // The current company is read by the session's company id so its name appears
                    // in the confirmation text.
                    var currentCompany = SqlUoW.Companies.GetById(SqlUoW.Sessions.CompanyId);

                    if (await NotificationService.DialogService.PresentOKCancelAlert("Change Company",
                        "Are you sure you want to leave " + currentCompany.Name + "?", "No", "Yes"))
                    {
                        await Task.Run(() =>
                        {
                            NotificationService.DialogService.ShowLoading("Loading Companies");

                            // .Result blocks this worker thread until the instance list arrives.
                            // The lookup uses the email and password stored in the session.
                            var instances = UoW.Admins
                                .GetAvailableStiInstances(SqlUoW.Sessions.Email,
                                    SqlUoW.Sessions.Password).Result;

                            Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                            // With more than one instance, the navigation reset runs on the main
                            // thread and the lambda returns early. The HideLoading call at its end
                            // is skipped in this branch.
                            if (instances.Count > 1)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The cached pages go, so the company chosen builds its own landing page and menu.
                                    NavigationService.PopToRootAsync(true);
                                    NavigationService.SetRoot(new AvailableCompaniesVM(instances));
                                });
                                return;
                            }
                            else if (instances.Count == 1)
                            {
                                // With one or zero instances the user stays where they are. The
                                // message ends with "." when online and " for offline mode." when
                                // offline. Example: one instance while offline reads "<name> is
                                // the only company loaded for offline mode."
                                NotificationService.DialogService.PresentOKAlert("Change Company Failed", instances[0].CompanyName + " is the only company loaded" + 
                                    (UoW.Admins.ConnectedToNetwork() ? "." : " for offline mode."), "Ok");
                            }
                            else
                            {
                                NotificationService.DialogService.PresentOKAlert("Change Company Failed", "No additional companies loaded" + 
                                    (UoW.Admins.ConnectedToNetwork() ? "." : " for offline mode."), "Ok");
                            }

                            NotificationService.DialogService.HideLoading();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // The loading indicator is hidden here too, because the exception may be thrown
                // after ShowLoading has run.
                NotificationService.DialogService.HideLoading();
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception LogoutCommand.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception LogoutCommand",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string ConfigurationLabel
        {
            get { return "Settings"; }
        }

        public ICommand ConfigurationCommand
        {
            get { return new Command(async () => { await LoadConfigurationCommand(); });}
        }

        /// <summary>
        /// Sets the flag without the inner repeated check. It hides the sidebar directly on the
        /// calling thread, then pushes the settings page from a worker.
        /// </summary>
        async Task LoadConfigurationCommand()
        {
            if (_commandIsRunning)
                return;

            try
            {                
                _commandIsRunning = true;

                NavigationService.HideSidebarMenu();
                NotificationService.DialogService.ShowLoading("Loading Settings");               

                await Task.Run(async () => { await NavigationService.PushAsync(new AppSettingsListVM()); });
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in ConfigurationCommand.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in ConfigurationCommand",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string SyncLabel
        {
            get { return "Sync"; }
        }

        public ICommand SyncCommand
        {
            get { return new Command(async () => { await LoadSyncCommand(); });}
        }

        /// <summary>
        /// The flag is set only after the user confirms. The sidebar hiding, the offline check and
        /// the prompt run before it is set. Offline, the method alerts and returns without
        /// prompting.
        /// </summary>
        async Task LoadSyncCommand()
        {
            if (_commandIsRunning)
                return;

            try
            {
                if (!_commandIsRunning)
                {
                    Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                    if (!UoW.Admins.ConnectedToNetwork())
                    {
                        NotificationService.DialogService.PresentOKAlert("Unable to Synchronize Data", "Your device is currently offline, ensure that have an internet connection then try synchronizing again.", "Ok");
                        return;
                    }

                    // The company name and the last successful sync date shape the confirmation
                    // prompt.
                    var currentCompany = SqlUoW.Companies.GetById(SqlUoW.Sessions.CompanyId);

                    var lastSuccessSyncTimestamp = SqlUoW.Users.GetLastSyncDateForUser();

                    var proceedToSync = false;

                    // user has never performed a sync
                    if (lastSuccessSyncTimestamp.Equals(DateTimeOffset.MinValue))
                    {
                        proceedToSync = await NotificationService.DialogService.PresentOKCancelAlert("Synchronize Data", $"Would you like to synchronize data for {currentCompany.Name}?", "No", "Yes");
                    }
                    else
                    {
                        // For an earlier sync, the stored date is read again and converted to
                        // local time. It is then passed as UTC to the platform
                        // IDateTimeLocalization service. The prompt formats the result with
                        // DateTimeConverter's date and time patterns.
                        var dateTimeService = DependencyService.Get<IDateTimeLocalization>();
                        lastSuccessSyncTimestamp = SqlUoW.Users.GetLastSyncDateForUser().ToLocalTime();
                        lastSuccessSyncTimestamp = (DateTimeOffset)dateTimeService.GetLocalizedDateTime(lastSuccessSyncTimestamp.UtcDateTime);

                        proceedToSync = await NotificationService.DialogService.PresentOKCancelAlert("Synchronize Data", $"Would you like to synchronize data for {currentCompany.Name}? \n\nThe last successful sync was performed on {lastSuccessSyncTimestamp.ToLocalTime().ToString(DateTimeConverter.DateFormatConversion())} at {lastSuccessSyncTimestamp.ToLocalTime().ToString(DateTimeConverter.TimeFormatConversion())}.", "No", "Yes");
                    }

                    if (proceedToSync)
                    {
                        _commandIsRunning = true;
                        // Local changes are uploaded before fresh data is loaded. Then Galralin
                        // work orders are flagged for sync. Two messages then tell the search card
                        // to clear its scan and the landing page to refresh. An exception at any
                        // step skips the rest and lands in the catch, which hides the loading
                        // indicator.
                        await Task.Run(async () =>
                        {
                            NotificationService.DialogService.ShowLoading("Synchronizing");
                            await UoW.Synchronizes.UploadDataAsync();
                            await UoW.Synchronizes.LoadDataAsync();
                            UoW.GalralinWorkOrders.SetDoSync();

                            // Message names must match the subscribers' names exactly.
                            MessagingCenter.Send(this, "SearchCardVM:CleanPageBarcodeScan");
                            MessagingCenter.Send(this, "MasterPageVM:UpdateLandingPageAfterSync");

                            NotificationService.DialogService.HideLoading();
                        });                        
                    }
                }
            }
            catch (Exception ex)
            {
                NotificationService.DialogService.HideLoading();
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in SyncCommand");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in SyncCommand",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string AboutLabel
        {
            get { return "About"; }
        }

        public ICommand AboutCommand
        {
            get { return new Command(async () => { await LoadAboutCommand();}); }
        }

        /// <summary>
        /// Shows the loading indicator, then pushes the About page. Hiding the sidebar is queued on
        /// the main thread.
        /// </summary>
        async Task LoadAboutCommand()
        {
            if (_commandIsRunning)
                return;

            try
            {
                if (!_commandIsRunning)
                {
                    _commandIsRunning = true;

                    Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                    NotificationService.DialogService.ShowLoading("Loading About");
                    await NavigationService.PushAsync(new AboutPage());
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in AboutCommand");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in AboutCommand",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        /// <summary>
        /// Public backing value. The wrapper property below adds no change notification.
        /// </summary>
        public bool _isCompanyAdminInfoAvalaible { get; set; }
        public bool IsCompanyAdminInfoAvalaible
        {
            get
            {
                return _isCompanyAdminInfoAvalaible;
            }

            set
            {
                _isCompanyAdminInfoAvalaible = value;
            }
        }
            

        public string CompanyAdminInfoLabel
        {
            get { return "Company Admin Info"; }
        }

        public ICommand CompanyAdminInfoCommand
        {
            get { return new Command(async () => { await LoadCompanyAdminInfo(); }); }
        }

        /// <summary>
        /// Same shape as LoadAboutCommand, but it pushes the company admin info view. Whether this
        /// entry is shown is set by IsCompanyAdminInfoAvalaible at construction.
        /// </summary>
        async Task LoadCompanyAdminInfo()
        {
            if (_commandIsRunning)
                return;

            try
            {
                if (!_commandIsRunning)
                {
                    _commandIsRunning = true;
                    Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);
                    NotificationService.DialogService.ShowLoading("Loading Company Admin Info");
                    await NavigationService.PushAsync(new TelviVo.View.CompanyAdminInfo());
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in CompanyAdminInfoCommand");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in CompanyAdminInfoCommand",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string SendFeedbackLabel
        {
            get { return "Send Feedback"; }
        }

        public ICommand SendFeedbackCommand
        {
            get { return new Command(SendFeedback); }
        }

        /// <summary>
        /// async void, because the Command here takes a plain action. Exceptions are caught inside,
        /// since an async void method has no task to carry them back to a caller.
        /// </summary>
        async void SendFeedback()
        {
            if (_commandIsRunning)
                return;

            try
            {
                _commandIsRunning = true;
                Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);
                // Waits for the feedback modal to close before deciding which alert to show.
                ModalResultStatus modalResults = await ModalService.SendFeedbackFromModal();

                // Only Succeeded and Failed produce an alert. Any other modal result closes without a
                // message.
                if(modalResults == ModalResultStatus.Succeeded)
                    NotificationService.DialogService.PresentOKAlert("Feedback Sent", "Your feedback has been submitted successfully.", "Ok");
                else if(modalResults == ModalResultStatus.Failed)
                    NotificationService.DialogService.PresentOKAlert("Feedback Not Sent", "A problem was encountered while submitting the feedback. Your feedback has been saved and will be sent again during the next sync.", "Ok");
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in MasterPageVM:SendFeedback method.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in MasterPageVM:SendFeedback method.",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string ModuleSearchLabel
        {
            get { return "Advanced Search"; }
        }

        public string ScannableSearchLabel
        {
            get { return "Scannable Search"; }
        }

        public ICommand ModuleSearchCommand
        {
            get { return new Command(NavigateToModuleSearch); }
        }

        /// <summary>
        /// Synchronous handler. Offline, it shows an alert and returns before any navigation.
        /// Online, it starts the push on a worker thread with the page title "Advanced Search".
        /// </summary>
        void NavigateToModuleSearch()
        {
            if (_commandIsRunning)
                return;

            try
            {
                if (!_commandIsRunning)
                {
                    _commandIsRunning = true;

                    if (!UoW.Admins.ConnectedToNetwork())
                    {
                        NotificationService.DialogService.PresentOKAlert("Advanced Search", "This feature is not available while the device is offline. Ensure that you are connected to the internet, then try again.", "Ok");
                        return;
                    }

                    Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                    Task.Run(async () =>
                    {
                        NotificationService.DialogService.ShowLoading("Loading Advanced Search");

                        await NavigationService.PushAsync(new ModuleSearchBuilderVM(), title: "Advanced Search");
                    });
                }

            }
            catch (Exception e)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in MasterPageVM:ModuleSearchCommand.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in MasterPageVM:ModuleSearchCommand.",
                    Ex = e
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string SurveyManagerLabel
        {
            get { return "Survey Manager"; }
        }

        public ICommand SurveyManagerCommand
        {
            get { return new Command(NavigateToSurveyManager); }
        }

        /// <summary>
        /// async void like SendFeedback. The finally block both clears the flag and hides the
        /// loading indicator shown inside the worker, so the indicator is also hidden after a
        /// failure.
        /// </summary>
        async void NavigateToSurveyManager()
        {
            if (_commandIsRunning)
                return;

            try
            {
                _commandIsRunning = true;

                Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);
                
                await Task.Run(async () =>
                {
                    NotificationService.DialogService.ShowLoading("Loading Survey Manager");

                    await NavigationService.PushAsync(new SurveyManagerVM());
                });
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in MasterPageVM:NavigateToSurveyManager method.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in MasterPageVM:NavigateToSurveyManager method.",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
                NotificationService.DialogService.HideLoading();
            }
        }

        public string WorkOrderLabel
        {
            get { return "Work Order"; }
        }

        public ICommand WorkOrderCommand
        {
            get { return new Command(async () => { await WorkOrderManager(); }); }
        }

        /// <summary>
        /// Depends on _workOrderInfo having been set by the sidebar message. The modal receives its
        /// module and content and returns the result as text.
        /// </summary>
        async Task WorkOrderManager()
        {
            string workOrderResults;

            if (_commandIsRunning)
                return;

            try
            {
                _commandIsRunning = true;

                Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                // The sidebar hide is queued first, then the modal is awaited until the user
                // finishes.
                workOrderResults = await ModalService.GetWorkOrderNumberFromModal(_workOrderInfo.Module,
                    _workOrderInfo.ModuleContent);

                await Task.Run(() =>
                {
                    // An empty result or any text containing "Fail" counts as failure. Anything
                    // else is shown as the number, for example "1234" gives "Work Order # 1234".
                    if (workOrderResults == "" || workOrderResults.Contains("Fail"))
                    {
                        NotificationService.DialogService.PresentOKAlert("Work Order Not Created",
                            "A problem was encountered while creating the work order, ensure that your device is connected to the internet then try creating the work order again. If problems persist, please contact support in regards to this issue.",
                            "Ok");
                    }
                    else
                    {
                        NotificationService.DialogService.PresentOKAlert("Work Order Created",
                            "Work Order # " + workOrderResults,
                            "Ok");
                    }
                });
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in MasterPageVM:WorkOrderManager method.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in MasterPageVM:WorkOrderManager method.",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        public string ChangePasswordLabel
        {
            get { return "Change Password"; }
        }

        public ICommand ChangePasswordCommand
        {
            get { return new Command(async () => { await ChangePassword(); }); }
        }

        /// <summary>
        /// Opens the change password modal and classifies its text result. On success the session
        /// is dropped so the user must sign in again.
        /// </summary>
        async Task ChangePassword()
        {            
                string changePasswordResults;
            if (_commandIsRunning)
                return;

            try
            {
                _commandIsRunning = true;

                Device.BeginInvokeOnMainThread(NavigationService.HideSidebarMenu);

                // Awaits the modal's result text before any alert is shown.
                changePasswordResults = await ModalService.ChangePassword();

                await Task.Run(() =>
                {
                    NotificationService.DialogService.HideLoading();
                    // A result containing "Not" or "Fail" anywhere counts as failure. Any other
                    // text counts as success.
                    if (changePasswordResults.Contains("Not") || changePasswordResults.Contains("Fail"))
                    {
                        NotificationService.DialogService.PresentOKAlert("Change Password Failed",
                            "A problem was encountered while changing your password, ensure that your device is connected to the internet then try changing your password again. If problems persist, please contact support in regards to this issue.",
                            "Ok");
                    }
                    else
                    {
                        NotificationService.DialogService.PresentOKAlert("Change Password",
                            "Has Succeeded. You must now log backin with your new password",
                            "Ok");
                        // Deleting the stored session before replacing the root with the login
                        // page means the old credentials are gone when the user signs back in.
                        SqlUoW.Sessions.Delete();
                        NavigationService.SetRoot(new LoginPageViewModel(), false);
                    }
                });
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>();
                properties.Add("Analytics Message", "Exception in MasterPageVM:WorkOrderManager method.");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in MasterPageVM:WorkOrderManager method.",
                    Ex = ex
                });
            }
            finally
            {
                _commandIsRunning = false;
            }
        }

        /// <summary>
        /// Assigned once in the constructor, unlike the other commands, which are built on each
        /// get.
        /// </summary>
        public ICommand ScanBarcodeCommand { get; protected set; }
        /// <summary>
        /// Not guarded by the busy flag. It hides the sidebar and asks SearchCardVM by message to
        /// start a barcode scan.
        /// </summary>
        void ScanBarcodeAsync()
        {
            NavigationService.HideSidebarMenu();
            MessagingCenter.Send(this, "SearchCardVM:StartBarcodeScan");
        }

    }
}
