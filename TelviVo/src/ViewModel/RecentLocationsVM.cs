using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TelviVo.DataAccess.Enums;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class RecentLocationsVM : CollectionCardBase<ModuleContentVM>
    {
        int _moduleId;
        public RecentLocationsVM(int moduleId)
        {
            CardTitle = "Recent Locations";
            CardType = CardType.RecentLocations;
            CardIsVisible = UserConfig?.RecentLocationIsVisible ?? false;
            GoToSeeListCommand = new Command(SeeListClicked);
            _moduleId = moduleId;

            if (CardIsVisible)
                RefreshCard();

            MessagingCenter.Subscribe<SummaryTabVM>(this,
                                                    "SummaryTabVM:RefreshRecentLocations",
                                                    (sender) =>
                                                    {
                                                        RefreshCard();
                                                    });
        }

        public override void RefreshCard(bool fullRefresh = false)
        {
            Task.Run(() =>
            {
                LoadData();
            });
        }

        private void LoadData()
        {
            try
            {
                CardIsLoading = true;
                CardMessage = "";
                ShowCardContent = false;
                var recentModuleContentHydrated = UoW.RecentModuleContents.GetRecentHydratedModuleContent().Result;

                if (recentModuleContentHydrated != null && recentModuleContentHydrated.Count > 0)
                {
                    var module = UoW.Modules.GetHydratedModule(_moduleId).Result;
                    ContentList = new ObservableCollection<ModuleContentVM>(recentModuleContentHydrated.Select(x => new ModuleContentVM(x, module)));
                    DisplayedContentList = new ObservableCollection<ModuleContentVM>(ContentList.Take(UserConfig?.RecentLocationRows ?? 3));
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to obtain your Recent Locations, tap refresh to try again.";
                CardMessage = message;
#if RELEASE
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"Analytics Message", $"Exception in RecentLocationsVM method LoadData."}
                });
#endif
                UoW.Logs.LogMessage(new LogDTO {Message = $"Exception in RecentLocationsVM method LoadData", Ex = ex});
            }
            finally
            {
                ShowCardContent = DisplayedContentList != null && DisplayedContentList.Count > 0;
                CardIsVisible = (UserConfig?.RecentLocationIsVisible ?? false) && ShowCardContent;
                CardIsLoading = false;
            }
        }

        private async void SeeListClicked()
        {
            if (!_commandIsRunning)
            {
                _commandIsRunning = true;
                await NavigationService.PushAsync(new ModuleContentListVM(ContentList), "Recent Locations");
                _commandIsRunning = false;
            }
        }
        public override void CleanupPage ()
        {
            MessagingCenter.Unsubscribe<SummaryTabVM>(this, "SummaryTabVM:RefreshRecentLocations");
        }
    }
}
