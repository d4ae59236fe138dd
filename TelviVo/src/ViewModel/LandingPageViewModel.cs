/*
 * Builds and keeps up the landing page's list of cards, and reacts to app-wide messages. The
 * constructor does all start-up work on a background task in a fixed order: it creates the card
 * factory, loads the cards, subscribes to MessagingCenter messages, checks the version, then
 * clears uploaded survey flags. Because of that order, the factory exists before any message can
 * call LoadCards. LoadCards rebuilds the whole collection from the factory, while the refresh
 * methods reuse the existing cards. Bookmark messages only record module ids, which
 * PageReactivated later consumes. Session timing is kept in Application.Current.Properties under
 * LastLoginTime and LastRefreshTime, and EndSession compares the two.
 */
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.DataAccess.Repository;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Properties;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel.Factories;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using System.Runtime.CompilerServices;
using Xamarin.Forms;


namespace TelviVo.ViewModel
{
    public class LandingPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for LandingPageCards; assigning it directly skips the change notification
        /// the wrapper property raises.
        /// </summary>
        public ObservableCollection<CardBase> _landingPageCards {get; set;}
        /// <summary>
        /// LoadCards always replaces the whole collection through this setter rather than changing
        /// it, so bound views rebind to the new card set.
        /// </summary>
        public ObservableCollection<CardBase> LandingPageCards
        {
            get { return _landingPageCards; }
            set
            {
                _landingPageCards = value;
                NotifyPropertyChanged("LandingPageCards");
            }
        }
        private CardFactory _cardFactory;

        /// <summary>
        /// Module ids whose favorite cards need reloading. Bookmark messages add to it, using 0
        /// when the sender has no module, and PageReactivated empties it. Duplicates are harmless
        /// because it is only read with Contains.
        /// </summary>
        private List<int> _favoriteCardsToRefresh;

        public LandingPageViewModel()
        {
            _favoriteCardsToRefresh = new List<int>();
            LandingPageCards = new ObservableCollection<CardBase>();

            // The collection is set first, so bindings see an empty list rather than null until
            // the background LoadCards replaces it.
            Task.Run(() =>
            {
                _cardFactory = new CardFactory();
                LoadCards();
                SubscribeToMessages();

                CheckVersion();

                CheckForSurveysWithUploadedStatus();
            });
        }

        // This loads all the data on the card but does not reload the data source.
        private void RefreshCards()
        {
            // Refreshes each current card in place with true, the same argument non-favorite cards
            // get after a configuration change; the collection itself is not replaced.
            foreach(var card in LandingPageCards)
            {
                card.RefreshCard(true);
            }
        }

        /// <summary>
        /// The search card is skipped, favorites get RefreshCard(false) and all other cards
        /// RefreshCard(true). ToList copies the matching cards before any of them is refreshed.
        /// </summary>
        private void RefreshCardsAfterConfigurationChange()
        {
            // leave search card alone

            foreach(var card in LandingPageCards.Where(x => x.CardType != CardType.Search).ToList())
            {
                if(card.CardType == CardType.Favorite)
                {
                    // Load the new query, then the data.
                    card.RefreshCard(false);
                }
                else
                {
                    // recreate the datasource,  then load the data.
                    card.RefreshCard(true);                    
                }
            }
        }

        /// <summary>
        /// Sync and rebuild messages reload everything. Configuration and summary messages refresh
        /// the existing cards. Bookmark messages only queue module ids, and the two AdminRepository
        /// messages drive session timing.
        /// </summary>
        private void SubscribeToMessages()
        {
            // when we sync reload landing page after a s2s data sync
            MessagingCenter.Subscribe<MasterPageVM>(this, "MasterPageVM:UpdateLandingPageAfterSync", (sender) =>
            {
                // recreate all the data sources.  This is because we might have config changes.
                LoadCards();  

            }, null);

            MessagingCenter.Subscribe<MasterPageVM>(this, "MasterPageVM:RebuildCards", (sender) =>
            {
                LoadCards();

            }, null);

            MessagingCenter.Subscribe<LandingPageSettingsVM>(this, "AppConfig:UpdateLandingPageAfterConfigurationChange", (sender) =>
            {
                // reload the data,  but not the data source.
                RefreshCardsAfterConfigurationChange();

            }, null);

            MessagingCenter.Subscribe<SummaryTabVM>(this, "SummaryTabVM:UpdateLandingPage", (sender) =>
            {
                RefreshCards();

            }, null);

            // need unique landing page card list - so it can be refreshed when returning to page.
            MessagingCenter.Subscribe<ModuleContentVM>(this, "ModuleContent:BookmarkedContentChanged", (sender) =>
            {

                // The null-conditional chain falls back to id 0 when the sender has no hydrated
                // module, so an entry is still added.
                _favoriteCardsToRefresh.Add(sender?.HydratedModule?.Module?.ModuleId ?? 0);

            }, null);

            MessagingCenter.Subscribe<PanelItem>(this, "PanelItem:BookmarkedContentChanged", (sender) =>
            {
                _favoriteCardsToRefresh.Add(sender?.ModuleContent?.ModuleId ?? 0);
            }, null);

            // Pairs with UpdateLastRefreshToken below, which stamps the refresh time that
            // EndSession compares against the login time.
            MessagingCenter.Subscribe<AdminRepository>(this, "Refresh", (sender) =>
            {
                EndSession();

            }, null);

            MessagingCenter.Subscribe<AdminRepository>(this, "UpdateLastRefreshToken", (sender) =>
            {
                StoreLastRefreshTime();

            }, null);

        }


        /// <summary>
        /// Rebuilds the card set from scratch. When online and the current user's company data is
        /// not yet loaded, it first blocks on LoadDataAsync behind a loading dialog, so the factory
        /// then reads loaded data. When offline it goes straight to building cards.
        /// </summary>
        private void LoadCards()
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                var currentUser = SqlUoW.Users.GetByUserGroupId(SqlUoW.Sessions.UserGroupId.Value);
                if (!currentUser.CompanyIsLoaded)
                {
                    NotificationService.DialogService.ShowLoading("Synchronizing", "Please Wait");

                    // Load (but don't sync) the current company's data.
                    Task.Run(() => UoW.Synchronizes.LoadDataAsync()).Wait();
                    NotificationService.DialogService.HideLoading();

                }
            }

            // Card creation runs on a separate task and LoadCards returns before it finishes, so
            // callers cannot assume the new cards exist yet.
            Task.Run(() =>
            {
                //Get our cards as CardBase
                List<CardBase> cards = new List<CardBase>();

                // The order of adding is the display order: search, favorites, recent locations,
                // then places near me.
                cards.Add(_cardFactory.CreateSearchCard());
                cards.AddRange(_cardFactory.CreateFavoriteCards());
                cards.AddRange(_cardFactory.CreateRecentLocationsCard());

                // PlacesNearMe should be loaded after all the data is ready.
                cards.AddRange(_cardFactory.CreatePlacesNearMeCards());
                // Replacing the collection through the property fires change notification; every
                // new card is then refreshed.
                LandingPageCards = new ObservableCollection<CardBase>(cards);

                RefreshCards();
            });
        }

        /// <summary>
        /// Runs the base cleanup, then removes the message subscriptions listed below.
        /// </summary>
        public override void CleanupPage()
        {
            base.CleanupPage();

            MessagingCenter.Unsubscribe<MasterPageVM>(this, "MasterPageVM:UpdateLandingPageAfterSync");
            MessagingCenter.Unsubscribe<LandingPageSettingsVM>(this, "AppConfig:UpdateLandingPageAfterConfigurationChange");
            MessagingCenter.Unsubscribe<SummaryTabVM>(this, "SummaryTabVM:UpdateLandingPage");
            MessagingCenter.Unsubscribe<ModuleContentVM>(this, "ModuleContent:BookmarkedContentChanged");
            MessagingCenter.Unsubscribe<PanelItem>(this, "PanelItem:BookmarkedContentChanged");
            MessagingCenter.Unsubscribe<MasterPageVM>(this, "MasterPageVM:RebuildCards");
        }

        /// <summary>
        /// Only favorite ModuleCardVM cards whose ModuleId was queued are reloaded, using
        /// RefreshCard(false). For example, queued ids [12, 12, 40] refresh the cards for modules
        /// 12 and 40 once each, and then the list is cleared.
        /// </summary>
        public override void PageReactivated()
        {
            base.PageReactivated();

            if (_favoriteCardsToRefresh.Count > 0)
            {
                //refresh module cards that needed updating.
                foreach (var card in LandingPageCards.Where(c => c.CardType == CardType.Favorite))
                {
                    if (card is ModuleCardVM favoriteCard)
                    {
                        if (_favoriteCardsToRefresh.Contains(favoriteCard.ModuleId))
                        {
                            favoriteCard.RefreshCard(false);
                        }
                    }
                }

                //clear refresh lstt
                _favoriteCardsToRefresh.Clear();
            }

            // Every reactivation sends a sidebar message with null module and content, and a
            // GetFloors message with false, each from a newly created sender object.
            MessagingCenter.Send(new ModuleContentVM(), "ModuleContentVM:ToggleWorkOrderSidebar", new WorkOrderSidebarDTO() { Module = null, ModuleContent = null });
            MessagingCenter.Send(new GalralinWorkOrderRepository(), "GalralinWorkOrderRepository:GetFloors(Build)", false);
        }
        /// <summary>
        /// Returns the stored TASInstanceId property, or an empty string when it is stored as null.
        /// If reading it throws, for example because the key is absent, it queries the available
        /// instances with the stored username and session password, takes the one matching the
        /// session company, stores and returns it. An empty instance list or any failure there
        /// yields "NA".
        /// </summary>
        private string GetTasInstanceId()
        {
            try
            {
                return Xamarin.Forms.Application.Current.Properties["TASInstanceId"] == null ? "" : (string)Xamarin.Forms.Application.Current.Properties["TASInstanceId"];
            }
            catch (Exception e)
            {
                try
                {
                    int compId = SqlUoW.Sessions.CompanyId;
                    string userName = (string)Xamarin.Forms.Application.Current.Properties["Username"];
                    string password = SqlUoW.Sessions.Password;


                    // .Result blocks the current thread until the instance list arrives.
                    List<AvailableInstance> avail = UoW.Admins.GetAvailableStiInstances(userName, password).Result;

                    if (avail.Count >= 1)
                    {
                        string currId = avail.Where(x => x.CompanyId == compId).Select(x => x.InstanceId).FirstOrDefault();
                        Xamarin.Forms.Application.Current.Properties["TASInstanceId"] = currId;
                        // SavePropertiesAsync is not awaited; the value is already in memory for
                        // later reads.
                        Xamarin.Forms.Application.Current.SavePropertiesAsync();

                        return currId;
                    }
                }
                catch (Exception ex) { }

                return "NA";
            }
        }

        /// <summary>
        /// Stamps the current local time; it runs on each UpdateLastRefreshToken message.
        /// </summary>
        private void StoreLastRefreshTime()
        {
            try { Xamarin.Forms.Application.Current.Properties["LastRefreshTime"] = DateTime.Now; }
            catch (Exception ex) { }
        }

        /// <summary>
        /// A missing or null LastLoginTime falls back to seven hours before now. With a refresh
        /// stamped just now, EndSession then sees a difference of about 7 hours.
        /// </summary>
        private DateTime GetLastLoginTime()
        {
            try
            {
                return Xamarin.Forms.Application.Current.Properties["LastLoginTime"] != null ? (DateTime)Xamarin.Forms.Application.Current.Properties["LastLoginTime"] : DateTime.Now.AddHours(-7);
            }
            catch (Exception)
            {
                return DateTime.Now.AddHours(-7);
            }
        }

        /// <summary>
        /// A missing or null LastRefreshTime falls back to now.
        /// </summary>
        private DateTime GetLastRefreshTime()
        {
            try
            {
                return Xamarin.Forms.Application.Current.Properties["LastRefreshTime"] != null ? (DateTime)Xamarin.Forms.Application.Current.Properties["LastRefreshTime"] : DateTime.Now;
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Clears the uploaded status on survey instances when any are flagged. Failures are
        /// swallowed, so the constructor's start-up task carries on.
        /// </summary>
        private async Task CheckForSurveysWithUploadedStatus()
        {
            try
            {
                if (SqlUoW.SurveyInstances.GetUploadedStatusSurveyInstance()) // If true, remove the uploaded status from surveys
                {
                    SqlUoW.SurveyInstances.ResetUploadedStatusSurveyInstance();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reports build and device details to analytics, reloads global settings, then compares
        /// the numeric build number with the "Current Mobile Version" setting. If the build is
        /// behind, OlderVersionTries in the configuration row for the session's company and user
        /// group counts declined prompts. At 0, 1 or 2 a dismissible prompt titled "1 of 3" to "3
        /// of 3" appears; accepting resets the count and upgrades, declining adds one. At 3 the app
        /// upgrades and closes without asking.
        /// </summary>
        private async void CheckVersion()
        {
            string tasInstanceId = GetTasInstanceId();
            DeviceInformation info = DependencyService.Get<IDeviceInfo>().GetInformation();
            var session = SqlUoW.Sessions;

            Analytics.TrackEvent(string.Format("Version : {0}, UserId: {1} , Company: {2}, Device: {3}, OS: {4} - {5}", Resources.BuildNumber, session.UserGroupId, tasInstanceId, info.Model, info.VersionName, info.Version));

            UoW.Logs.LogMessage(new LogDTO { Message = "Entered CheckVersion" });
            await UoW.GlobalSettings.LoadGlobalSettings();
            GlobalSetting currentGS = SqlUoW.GlobalSettings.GetGlobalSettingByName("Current Mobile Version");

            Configuration b = SqlUoW.Configurations.GetAll<Configuration>().Where(x => x.CompanyId == SqlUoW.Sessions.CompanyId && x.UserGroupId == SqlUoW.Sessions.UserGroupId.Value).FirstOrDefault();

            // Both values go through int.Parse. For example, build 120 against setting 125 takes
            // the update branch, while an equal or higher build resets the count.
            if (currentGS != null && int.Parse(Resources.BuildNumber) < int.Parse(currentGS.Value))
            {
                //if the number of times this has been ignored is less than 3, allow them to keep ignoring it
                if (b.OlderVersionTries < 3)
                {
                    string message = "You are currently running version " + Resources.BuildNumber + " of SiteTools Please update. " + (b.OlderVersionTries >= 2 ? "You will be forced to update next time you open SiteTools" : "");
                    string cancelText = "Cancel";
                    string acceptText = "Upgrade";
                    string title = "Newer Version " + currentGS.Value + " Available " + (b.OlderVersionTries + 1) + " of 3";

                    // .Result blocks until the user answers; a true result leads to the upgrade
                    // and closes the app.
                    bool result = NotificationService.DialogService.PresentOKCancelAlert(title, message, cancelText, acceptText).Result;
                    if (result)
                    {
                        b.OlderVersionTries = 0;
                        DependencyService.Get<IDoApplicationUpgrade>().Upgrade();
                        // Close is marshalled to the main thread here, while the forced branch
                        // below calls it directly.
                        Device.BeginInvokeOnMainThread(() => { DependencyService.Get<ICloseApplication>().Close(); });
                    }
                    else
                    {
                        b.OlderVersionTries += 1;
                    }
                    SqlUoW.Configurations.Update(b);
                }
                else
                {
                    b.OlderVersionTries = 0;
                    SqlUoW.Configurations.Update(b);

                    DependencyService.Get<IDoApplicationUpgrade>().Upgrade();
                    DependencyService.Get<ICloseApplication>().Close();
                }
            }
            else
            {
                b.OlderVersionTries = 0;
            }
            SqlUoW.Configurations.Update(b);
        }

        /// <summary>
        /// Set once the timeout dialog is scheduled, so repeated Refresh messages show it at most
        /// once per instance.
        /// </summary>
        private bool loggedOut = false;
        /// <summary>
        /// Triggers when the last refresh is five or more hours after the last login. For example,
        /// a login at 08:00 and a refresh at 13:30 give 5.5 hours. The timeout dialog then runs on
        /// the main thread after a 500 ms delay.
        /// </summary>
        public async void EndSession()
        {
            if ((GetLastRefreshTime() - GetLastLoginTime()).TotalHours >= 5 && !loggedOut)
            {
                loggedOut = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(500);
                    await ModalService.SessionTimeOut();
                });
            }
        }
    }
}
