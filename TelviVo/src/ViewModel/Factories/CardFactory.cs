/*
 * Builds card view models for a home screen from the local SQLite store. Both unit-of-work objects
 * are created lazily on first access and then reused. The favorite list holds one ModuleCardVM for
 * each module returned for the user. The places-near-me and recent-locations methods each read the
 * "Location ModuleId" setting and return a single-item list built from it.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.UnityHelpers;

namespace TelviVo.ViewModel.Factories
{
    public class CardFactory: UnityContainerBase
    {
        protected DataAccess.UoW.UoW _uoW;
        /// <summary>
        /// Created on first access and then reused for the factory's lifetime.
        /// </summary>
        protected DataAccess.UoW.UoW UoW => _uoW ?? (_uoW = new DataAccess.UoW.UoW());

        protected TelviVo.SQLiteAccess.UoW.UoW _sqlUoW;
        protected TelviVo.SQLiteAccess.UoW.UoW SqlUoW => _sqlUoW ?? (_sqlUoW = new TelviVo.SQLiteAccess.UoW.UoW());

        public IList<ModuleCardVM> CreateFavoriteCards()
        {
            return SqlUoW.Modules.GetAllForUser()
                .Select(m => new ModuleCardVM(m.ModuleId)).ToList(); 
        }

        public IList<PlacesNearMeCardVM> CreatePlacesNearMeCards()
        {
            // A null Value falls back to "1" before parsing, so the card targets module 1; a value
            // of "7" targets module 7.
            GlobalSetting locationModuleIdSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId");

            List<PlacesNearMeCardVM> placesNearMeCards = new List<PlacesNearMeCardVM>
            {
                new PlacesNearMeCardVM(int.Parse(locationModuleIdSetting.Value ?? "1"))
            };

            return placesNearMeCards; 
        }

        public SearchCardVM CreateSearchCard()
        {
            return new SearchCardVM(); 
        }

        /// <summary>
        /// Reads the same setting with the same fallback as CreatePlacesNearMeCards, but wraps it
        /// in a RecentLocationsVM.
        /// </summary>
        public IList<RecentLocationsVM> CreateRecentLocationsCard()
        {
            GlobalSetting locationModuleIdSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId");

            List<RecentLocationsVM> recentLocationsCards = new List<RecentLocationsVM>
            {
                new RecentLocationsVM(int.Parse(locationModuleIdSetting.Value ?? "1"))
            };

            return recentLocationsCards;
        }
    }
}
