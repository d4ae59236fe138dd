/*
 * Drives the landing-page card that shows module content near the device's current location. It
 * loads the stored places-near-me search request, writes the device's latitude and longitude into
 * that request's geographic condition, and runs the search. The card shows a short page of
 * results, sized by the user's MapDisplayRows setting. The map and list actions rerun the same
 * search with a much larger page size and then open a map modal or a list page. The search request
 * and its full condition list are shared state. The filter modal edits both and refreshes without
 * reloading the request, so the user's chosen conditions survive until a full refresh reloads it.
 */
using TelviVo.DataAccess;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class PlacesNearMeCardVM : CollectionCardBase<ModuleContentVM>
    {
        /// <summary>
        /// The module whose hydrated definition supplies the card title and is attached to every
        /// result view model.
        /// </summary>
        int _moduleId;
        #region Position
        /// <summary>
        /// Set by GetCurrentPosition and passed to the map modal so it can place the device's
        /// location among the results.
        /// </summary>
        DataAccess.Model.Position _currentPosition;
        #endregion
        #region Search
        /// <summary>
        /// The request that will be used to populate the content
        /// </summary>
        ModuleContentSearchRequest _geoSearchRequest;
        /// <summary>
        /// The conditions for the request
        /// </summary>
        List<ConditionDTO> _geoSearchConditions;
        #endregion

        #region Commands
        /// <summary>
        /// Refreshes the card
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // A new command is built on each read, and its boolean parameter is passed to
                // RefreshCard as fullRefresh.
                return new Command<bool>(RefreshCard);
            }
        }

        /// <summary>
        /// Displays the search conditions
        /// </summary>
        public ICommand DisplayFiltersCommand
        {
            get
            {
                return new Command(DisplaySearchConditionsModal);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="moduleId"></param>
        public PlacesNearMeCardVM(int moduleId)
        {
            try
            {
                _moduleId = moduleId;

                CardType = CardType.PlacesNearMe;
                // With no user configuration the card is treated as hidden and nothing is loaded.
                CardIsVisible = UserConfig?.MapIsVisible ?? false;
                GoToSeeMapCommand = new Command(DisplayMap);
                GoToSeeListCommand = new Command(DisplayList);

                if (CardIsVisible)
                {
                    //Into the background it goes
                    GetGeoSearchRequest();
                    // The request was just loaded, so RefreshCard(false) skips reloading it and
                    // only fetches the card's data on a background thread.
                    RefreshCard(false);
                }
            }
            catch (Exception ex)
            {
                var analyticsErrorProperties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in PlacesNearMeCardVM Constructor." }
                };

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, analyticsErrorProperties);
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in PlacesNearMeCardVM Constructor.",
                    Ex = ex
                });
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// A command to refresh the contents of the card
        /// </summary>
        /// <param name="fullRefresh"></param>
        public override void RefreshCard(bool fullRefresh = false)
        {
            Task.Run(() =>
            {
                // A full refresh reloads the stored request and drops any conditions chosen in the
                // filter modal; otherwise the existing request is reused, and it is loaded only if
                // none exists yet.
                if (fullRefresh || _geoSearchRequest == null)
                {
                    GetGeoSearchRequest();
                }

                GetDataForCard();
            });
        }

        /// <summary>
        /// Gets the data to populate the card
        /// </summary>
        async void GetDataForCard()
        {
            try
            {
                #region Prep
                // The loading state is set first and the content hidden, and the finally block
                // below restores both whatever the outcome.
                CardIsLoading = true;
                CardMessage = "";
                ShowCardContent = false;
                CardIsVisible = UserConfig?.MapIsVisible ?? false;

                // The hydrated module is fetched once and kept, so later refreshes reuse the same
                // title and module.
                if (HydratedModule is null)
                {
                    HydratedModule = UoW.Modules.GetHydratedModule(_moduleId).Result;

                    CardTitle = (HydratedModule?.Module?.Name ?? "Location") + " Near Me";
                }
                #endregion

                // Results are searched only when the card is visible and the position was written
                // into the request; a hidden card therefore also ends with the location message.
                if (CardIsVisible && GetCurrentPosition())
                {
                    //Get the information from the service
                    _geoSearchRequest.Page = 1;
                    // Only the first page is shown on the card, sized by the user's row setting,
                    // or 3 rows when no configuration is available.
                    _geoSearchRequest.PageSize = UserConfig?.MapDisplayRows ?? 3;

                    List<ModuleContentVM> content = await GetGeoSearchResults();

                    // A new collection replaces the old one, so the bound view redraws once per
                    // refresh.
                    DisplayedContentList = new ObservableCollection<ModuleContentVM>(content);

                    if (DisplayedContentList.Count == 0)
                    {
                        CardMessage = "No Results Found";
                    }
                }
                else
                {
                    CardMessage = "Unable to obtain your location, tap refresh to try again.";
                }
            }
            catch (Exception ex)
            {
                var analyticsErrorProperties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in LandingPageViewModel method GetPlaces" }
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, analyticsErrorProperties);

                CardMessage = "Unable to obtain your location, tap refresh to try again.";
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in LandingPageViewModel method GetPlaces",
                    Ex = ex
                });
            }
            finally
            {
                // Content is shown only when the list holds at least one item, so the "No Results
                // Found" message or an error message is what remains visible otherwise.
                ShowCardContent = (DisplayedContentList != null && DisplayedContentList.Count > 0);
                CardIsLoading = false;
            }
        }

        /// <summary>
        /// Gets the current position and writes it to the request. 
        /// </summary>
        /// <returns></returns>
        private bool GetCurrentPosition()
        {
            bool result = false;
            try
            {
                _currentPosition = UoW.Admins.GetCurrentPositionAsync();

                // A latitude or longitude of exactly zero is taken to mean no usable fix, and the
                // method returns false without touching the request.
                if (_currentPosition.Latitude != 0 && _currentPosition.Longitude != 0)
                {
                    // Only the first condition of the geographic type is filled in; if the request
                    // has no such condition, the method returns false even with a good position.
                    ConditionDTO geoCondition = _geoSearchRequest?.Filter?.Conditions?
                        .Where(x => x.ConditionValueTypeId == (int)ConditionValueType.Geo)
                        .FirstOrDefault();

                    if (geoCondition != null)
                    {
                        Configuration config = SqlUoW.Configurations.GetConfigurationForUser();
                        ConditionValueDTO val = geoCondition.ConditionValues.First();

                        // A geographic value missing its distance settings gets the user's
                        // configured distance and unit; an existing one keeps its own, and only
                        // the coordinates below are replaced.
                        if (val.ConditionValueGeo is null) val.ConditionValueGeo = new ConditionValueGeoDTO()
                        {
                            Distance = config.PlacesNearMeDistance,
                            UnitOfDistance = config.PlacesNearMeUnitOfDistance
                        };

                        // Coordinates are stored on the request as strings, overwriting those from
                        // any earlier call.
                        val.ConditionValueGeo.Lat = _currentPosition.Latitude.ToString();
                        val.ConditionValueGeo.Lon = _currentPosition.Longitude.ToString();

                        result = true;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                var analyticsErrorProperties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in PlacesNearMeCardVM:GetCurrentPosition method." }
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, analyticsErrorProperties);

                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in PlacesNearMeCardVM:GetCurrentPosition method.",
                    Ex = ex
                });

                return result;
            }
        }

        /// <summary>
        /// Return a request to use to find results.
        /// </summary>
        /// <returns></returns>
        private void GetGeoSearchRequest()
        {
            _geoSearchRequest = SqlUoW.Reports.GetPlacesNearMeRequest();

            // A separate copy of the conditions is kept for the filter modal, and a request with
            // no filter gives an empty list instead of null.
            _geoSearchConditions = new List<ConditionDTO>(_geoSearchRequest?.Filter?.Conditions?.ToList() ?? new List<ConditionDTO>());
        }

        /// <summary>
        /// Get the search results that are shown on the landing page
        /// </summary>
        /// <returns></returns>
        private async Task<List<ModuleContentVM>> GetGeoSearchResults()
        {
            List<ModuleContentVM> results = new List<ModuleContentVM>();

            try
            {
                var places = await UoW.ModuleContents.SearchModuleContent(_geoSearchRequest);

                // A failed search is caught below and gives an empty list.
                results = places.Select(content => new ModuleContentVM(content, HydratedModule, true)).ToList();
            }
            catch (Exception ex)
            {
                var analyticsErrorProperties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in PlacesNearMeCard:GetGeoSearchResults method." }
                };

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, analyticsErrorProperties);

                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in PlacesNearMeCard:GetGeoSearchResults method.",
                    Ex = ex
                });
            }

            return results;
        }

        /// <summary>
        /// Display the search conditions for the configured search
        /// </summary>
        async void DisplaySearchConditionsModal()
        {
            //Don't get the module again
            var conditions = await ModalService.GetSearchConditionsFromModal(_geoSearchConditions, HydratedModule);

            if (conditions != null)
            {
                // A null or empty result from the modal leaves both the request and the stored
                // conditions unchanged.
                if (conditions.Count >= 1)
                {
                    _geoSearchConditions = conditions; //Rebuild _geoSearchConditions
                    // The full list is kept for the next time the modal opens, but the request
                    // keeps only conditions holding at least one value that
                    // SearchRequestService.ConditionHasValue accepts; for example, three returned
                    // conditions of which one is blank leave two in the filter.
                    _geoSearchRequest.Filter.Conditions = conditions
                        .Where(c => c.ConditionValues.Count > 0 && c.ConditionValues
                            .Any(cv => SearchRequestService.ConditionHasValue(cv, (ConditionValueType)c.ConditionValueTypeId.Value)))
                        .ToList();

                    // The default non-full refresh reuses the edited request instead of reloading
                    // the stored one, which would discard these conditions.
                    RefreshCard();
                }
            }
        }

        /// <summary>
        /// Display the map
        /// </summary>
        void DisplayMap()
        {
            Display(false);
        }

        /// <summary>
        /// Display the list page
        /// </summary>
        void DisplayList()
        {
            Display(true);
        }

        /// <summary>
        /// displays the map or the list
        /// </summary>
        /// <param name="list"></param>
        async void Display(bool list)
        {
            // Assigned inside the background task and read only after it is awaited, so it holds
            // the result of that task's position lookup.
            bool _positionDidUpdate = false;

            await Task.Run(async () =>
            {
                NotificationService.DialogService.ShowLoading("Loading " + (list ? "List" : "Map"), "Please Wait", false);
                await Task.Delay(250);
                _positionDidUpdate = GetCurrentPosition();

                #region Get search results
                _geoSearchRequest.Page = 1;
                // The map and list open with up to 5000 results from page one, instead of the
                // card's short page.
                _geoSearchRequest.PageSize = 5000;

                List<ModuleContentVM> contents = await GetGeoSearchResults();
                #endregion

                // Results are fetched and stored even when the position lookup failed; the check
                // below then decides whether they are displayed.
                ContentList = contents;
            });

            // Only a successful position lookup leads to the list page or the map modal; a place
            // picked on the map opens its module details.
            if (_positionDidUpdate)
            {
                if (list)
                {
                    //Go to list page with the results from above
                    await NavigationService.PushAsync(new ModuleContentListVM(ContentList.ToList()), string.IsNullOrWhiteSpace(CardTitle) ? "Location Near Me" : CardTitle, false);
                }
                else
                {
                    ModuleContentVM selectedModuleContent = await ModalService
                        .GetSelectedModuleContentForMapModal(ContentList.ToList(), _currentPosition);

                    if (selectedModuleContent != null)
                    {
                        selectedModuleContent.NavigateToModuleDetails();
                    }
                }
            }
            else
            {
                // On failure the loading dialog is hidden here before the alert tells the user to
                // turn on location services.
                NotificationService.DialogService.HideLoading();
                NotificationService.DialogService.PresentOKAlert("Unable to Display", "The device's location could not be obtained. Ensure the device location services are turned on then try opening again.", "Ok");
            }
        }
        #endregion
    }
}
