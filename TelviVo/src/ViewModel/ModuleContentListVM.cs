/*
 * Wraps a supplied list of module content view models in an observable collection for a list page
 * to bind to. PlacesNearMeCardVM creates it with the full set of nearby search results.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TelviVo.ViewModel
{
    public class ModuleContentListVM : ViewModelBase
    {
        #region Module List

        ObservableCollection<ModuleContentVM> _favoritesList;
        public ObservableCollection<ModuleContentVM> FavoritesList
        {
            get { return _favoritesList; }
            set
            {
                _favoritesList = value;
                NotifyPropertyChanged(nameof(FavoritesList));
            }
        }

        #endregion
        #region Constructors
        public ModuleContentListVM (IList<ModuleContentVM> favoritesList)
        {
            // The items are copied into a new collection, so later changes to the caller's list
            // are not seen here, and a null list makes the ObservableCollection constructor throw.
            FavoritesList = new ObservableCollection<ModuleContentVM>(favoritesList);
        }
        #endregion
    }
}
