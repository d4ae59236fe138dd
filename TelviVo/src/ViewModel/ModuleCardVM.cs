/*
 * Shows a dashboard card with a module's bookmarked records. The constructor reads the stored
 * setting for whether the card is displayed and, if so, calls RefreshCard, which runs
 * GetDataForCard on a background task. That loads the hydrated module for the title, wraps each
 * bookmarked record in a ModuleContentVM, sorts them by the module's first mobile-search attribute
 * and publishes a trimmed list on the UI thread. Errors are sent to App Center Crashes and the app
 * log instead of being thrown.
 */
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class ModuleCardVM : CollectionCardBase<ModuleContentVM>
    {
        /// <summary>
        /// Errors here are tracked and logged, not rethrown, so the card object is still created.
        /// </summary>
        public ModuleCardVM(int moduleId)
        {
            try
            {
                ModuleId = moduleId;
                CardType = CardType.Favorite;
                GoToSeeListCommand = new Command(SeeListClicked);
                CardIsVisible = SqlUoW.Modules.GetFavoritesCardIsDisplayed(ModuleId);
                if (CardIsVisible)
                {
                    RefreshCard();
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> {
                    { "Analytics Message", $"Exception in ModuleCardVM({moduleId}) Constructor." }
                };
                Crashes.TrackError(ex, properties);

                var log = UoW.Logs;
                log.LogMessage(new DataModel.TransferObjects.LogDTO
                {
                    Message = $"Exception in ModuleCardVM({moduleId}) Constructor.",
                    Ex = ex
                });
            }
        }

        /// <summary>
        /// The chained constructor runs first and may already start a background refresh;
        /// LoadModule later replaces HydratedModule and CardTitle when that refresh reaches it.
        /// </summary>
        public ModuleCardVM(ModuleHydratedDTO hydratedModule) 
            : this(hydratedModule.Module.ModuleId)
        {
            HydratedModule = hydratedModule;
            CardTitle = "My " + HydratedModule.Module.Name;
        }

        public int ModuleId { get; set; }

        private void GetDataForCard()
        {
            try
            {
                CardIsLoading = true;
                ShowCardContent = false;
                // Visibility is read again on each refresh, so a card switched off since
                // construction loads nothing.
                CardIsVisible = SqlUoW.Modules.GetFavoritesCardIsDisplayed(ModuleId);
                if (CardIsVisible)
                {
                    LoadModule();
                    LoadBookmarkContent();
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> {
                    { "Analytics Message", $"Exception in ModuleCardVM:GetDataForCard method for ModuleId: {ModuleId}" }
                };
                Crashes.TrackError(ex, properties);
                CardMessage = "Unable to Display Favorites.";
                var log = UoW.Logs;
                log.LogMessage(new DataModel.TransferObjects.LogDTO
                {
                    Message = $"Exception in ModuleCardVM:GetDataForCard method for ModuleId: {ModuleId}",
                    Ex = ex
                });

            }
            finally
            {
                // Runs after success or failure; because it runs after the catch, its message
                // replaces the error text. With no items for a module named "Sites" the card shows
                // "No Favorite Sites Records Found."
                CardIsLoading = false;
                ShowCardContent = DisplayedContentList != null && DisplayedContentList.Count > 0;
                CardMessage = ShowCardContent ? "" : ("No Favorite " + HydratedModule?.Module?.Name + " Records Found.");
            }
        }

        /// <summary>
        /// Returns at once with the work on a thread-pool task, so callers cannot await the load.
        /// </summary>
        public override void RefreshCard(bool fullRefresh = false)
        {
            Task.Run(() =>
            {
                GetDataForCard();
            });
        }

        private void LoadModule()
        {
            // Blocks the background task until the hydrated module is loaded.
            HydratedModule = UoW.Modules.GetHydratedModule(ModuleId).Result;
            CardTitle = "My " + HydratedModule.Module.Name;
        }

        private void LoadBookmarkContent()
        {
            var contentList = UoW.Bookmarks.GetBookmarkedModuleContentForModule(ModuleId);
            ContentList = contentList.Select(content => new ModuleContentVM(content, HydratedModule, false)).ToList();

            OrderFavorites();

            // With 12 favourites and a limit of 5, the first 5 in sorted order are shown, while
            // ContentList keeps all 12 for the See list page.
            var favoritesDisplayLimit = SqlUoW.Modules.GetRowsToDisplayOnFavoritesCard(HydratedModule.Module.ModuleId);
            var contentListShortened = ContentList.Take(favoritesDisplayLimit).ToList();
            // The bound collection is replaced on the UI thread, before GetDataForCard reads it to
            // show the content or the message. A card with no favourites is then hidden.
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                DisplayedContentList = new ObservableCollection<ModuleContentVM>(contentListShortened);
                CardIsVisible = CardIsVisible && DisplayedContentList.Any();
            }).Wait();
        }

        private void OrderFavorites()
        {
            // Picks the mobile-search attribute with the lowest display order; when there is none
            // the order from the bookmark query is kept.
            var SortAttribute = HydratedModule.Module.ModuleAttributes.FindAll(ma => ma.IsMobileSearch).OrderBy(ma => ma.IsMobileSearchDisplayOrder).FirstOrDefault();

            if (SortAttribute != null)
            {
                // Sorts by that attribute's display string; records without it yield null, which
                // the default string ordering puts first.
                ContentList = ContentList.OrderBy(c => c.ModuleAttributeContent.FirstOrDefault(mac => mac.ModuleAttributeDto.ModuleAttributeId == SortAttribute.ModuleAttributeId)?.Value).ToList();
            }
        }

        private async void SeeListClicked()
        {
            // The flag ignores repeated taps until the pushed page's navigation completes.
            if (_commandIsRunning)
                return;
            _commandIsRunning = true;

            // The full untrimmed ContentList is passed, not the trimmed card list.
            await NavigationService.PushAsync(new ModuleContentListVM(ContentList), "Favorite " + HydratedModule.Module.Name, false);
            _commandIsRunning = false;
        }
    }
}
