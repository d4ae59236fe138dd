/*
 * Boots the Xamarin.Forms application and picks its first screen. The constructor wires
 * connectivity listeners, page and modal registration and a modal-popping handler, and leaves a
 * placeholder page as root. OnStart starts AppCenter. If a saved session exists, it logs in again
 * with that session's stored details and, by the login status, shows the main page while
 * background loading runs, or routes to session timeout or login. OnResume sends the user to
 * session timeout when the last refresh is five or more hours after the last login. Two lazily
 * created units of work back all data calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.MobileEntities;
using TelviVo.Services;
using TelviVo.ViewModel;
using TelviVo.View;
using Xamarin.Forms.Xaml;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.TransferObjects;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace TelviVo
{
    public partial class App : Application
    {
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed App.
        /// </summary>
        public static App Instance;
        public static MainPage mainPage;
        public static int ScreenWidth;
        public static int ScreenHeight;

        public App()
        {
            InitializeComponent();
            Instance = this;
           
            MonitoringInternetConnectivity.SetupConnectionListeners();
            // The root page of your application
            MainPage = new ContentPage
            {
                Title = "App Lifecycle Sample"
            };

            // Pages and modals are registered here, before OnStart sets any root page through
            // NavigationService.
            IoCService.RegisterPages();
            IoCService.RegisterModals();

            // Routes the application's ModalPopping event to ModalService, so every modal
            // dismissal passes through that handler.
            ModalPopping += ModalService.ModalPopping;
        }

       
        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("android={android-app-secret};ios={ios-app-secret};",
                   typeof(Analytics), typeof(Crashes));           

            try
            {
                // Only a stored session leads to an automatic login; without one the else branch
                // shows the login page.
                if (_UoW.Admins.SessionExists())
                {
                    // The login reuses the stored session's username, company URL, company id,
                    // email and password.
                    var loginStatus = _UoW.Admins.Login(_SqlUoW.Sessions.Username, _SqlUoW.Sessions.CompanyURL, _SqlUoW.Sessions.CompanyId, _SqlUoW.Sessions.Email, _SqlUoW.Sessions.Password, true);
                    
                    switch (loginStatus)
                    {
                        case LoginStatus.Success:

                            // A separate SQLite unit of work, not _SqlUoW, supplies the user's
                            // module ids. They are read before task2 starts, so that task gets a
                            // fixed list.
                            var _localUoW = new SQLiteAccess.UoW.UoW();
                            var _moduleIds = _localUoW.ModulePermissions.GetModuleIdForUser();
                            // None of the five tasks is awaited, so navigation to the main page
                            // happens while they may still run, and OnStart never observes their
                            // results or exceptions.
                            var task1 = Task.Run(() =>
                                 {
                                     return _UoW.CompanyAdminInfo.LoadCompanyAdminInfo();
                                 });
                            var task2 = Task.Run(() =>
                            {
                                return _UoW.Modules.GetHydratedModules(_moduleIds);
                            });
                            var task3 = Task.Run(() =>
                            {
                                return _UoW.GlobalSettings.LoadGlobalSettings();
                            });
                            var task4 = Task.Run(() =>
                            {
                                return _UoW.UserGroups.UpdateUserPermissions();
                            });
                            var task5 = Task.Run(() =>
                            {
                                return _UoW.Synchronizes.UploadDataAsync(true);
                            });

                            // Bookmarks load first and the module card flag is set afterwards, in
                            // order, on the same background task.
                            Task.Run(() =>
                            {
                                _UoW.Bookmarks.LoadUserBookmarks();
                                _SqlUoW.Modules.SetModuleCardOnOffFlag();
                            });
                            NotificationService.DialogService.HideLoading();
                            NavigationService.SetRoot(new MainPageViewModel(), false);
                            break;
                        case LoginStatus.SessionExpired:
                            NavigationService.SetRoot(new SessionTimeOutPageVM());
                            break;
                        default:
                            // These values are read before RemoveCurrentSession runs, so they hold
                            // the data of the session being discarded.
                            var resetPasswordInfo = new ResetPasswordInfoDTO
                            {
                                CompanyId = _SqlUoW.Sessions.CompanyId,
                                CompanyUrl = _SqlUoW.Sessions.CompanyURL,
                                ResetToken = _SqlUoW.Sessions.ResetToken,
                                Password = _SqlUoW.Sessions.Password,
                                UserGroupId = _SqlUoW.Sessions.UserGroupId.Value,
                                Eamil = _SqlUoW.Sessions.Email
                            };
                            _UoW.Admins.RemoveCurrentSession();
                            NotificationService.DialogService.HideLoading();
                            NavigationService.SetRoot(new LoginPageViewModel());
                            // Every status other than Success and SessionExpired clears the
                            // session and shows login. Only ResetPassword also sends the reset
                            // data over MessagingCenter, after the login page is already root.
                            if (loginStatus == LoginStatus.ResetPassword)
                            {
                                MessagingCenter.Send<App, ResetPasswordInfoDTO>(this, "App:ResetPassord", resetPasswordInfo);
                            }
                            break;
                    }
                }
                else
                {
                    NavigationService.SetRoot(new LoginPageViewModel());
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>
                                {
                                    { "Analytics Message", "Exception in App OnStart Method." },
                                };
                // The failure is reported to AppCenter with an identifying property and also
                // written to the local log.
                Crashes.TrackError(ex, properties);
                _UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in App OnStart Method.",
                    Ex = ex
                });

                // Any exception in the startup path ends on the login page.
                NavigationService.SetRoot(new LoginPageViewModel());
            }
        }

        public bool DoBack
        {
            get
            {
                // Back handling applies only when the root is a MasterDetailPage; any other root
                // lets back proceed.
                var mp = (MainPage as MasterDetailPage);
                if (mp != null)
                {
                    var doBack = true;
                    // Example: with one page on the detail stack and the menu hidden, the menu
                    // opens and back is consumed (false). With two pages, or the menu already
                    // open, back proceeds (true).
                    if (!((mp.Detail.Navigation.NavigationStack.Count > 1) || mp.IsPresented))
                    {
                        mp.IsPresented = true;
                        doBack = false;
                    }
                    return doBack;
                }
                return true;
            }
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            base.OnResume();

            try
            {
                // The timeout check runs only when connected; an offline resume keeps the current
                // page.
                if (_UoW.Admins.ConnectedToNetwork())
                {
                    var lastRefreshTime = _UoW.Admins.GetLastRefreshTime();
                    var lastLoginTime = _UoW.Admins.GetLastLoginTime();
                    // Example: login at 08:00 and last refresh at 13:30 gives 5.5 hours, which
                    // reaches the 5-hour limit and shows the timeout page.
                    var diffInhours = (lastRefreshTime - lastLoginTime).TotalHours;
                    if (diffInhours >= 5)
                    {
                        NavigationService.SetRoot(new SessionTimeOutPageVM());
                    }
                }
            }
            catch(Exception ex)
            {
                _UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in App OnResume Method.",
                    Ex = ex
                });
            }
        }

        private UoW _uow;
        private SQLiteAccess.UoW.UoW _sqlUoW;
        /// <summary>
        /// Created on first access and reused for the life of this App instance; _SqlUoW below
        /// follows the same pattern.
        /// </summary>
        private UoW _UoW
        {
            get { return _uow ?? (_uow = new UoW()); }
        }

        private SQLiteAccess.UoW.UoW _SqlUoW
        {
            get { return _sqlUoW ?? (_sqlUoW = new SQLiteAccess.UoW.UoW()); }
        }
    }
}
