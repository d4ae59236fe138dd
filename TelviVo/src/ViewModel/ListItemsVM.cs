/*
 * Shows a list of items of any type as a selectable, filterable and optionally paged modal, and
 * completes with the source items that were chosen. The constructor splits the display and id
 * property paths on '.' and wraps each item in a GenericListItem that holds its display text,
 * integer Id and initial selection. Filtering and paging only replace DisplayedGenericListItems.
 * Selection lives on the shared GenericListItem instances in _allGenericListItems, so it carries
 * across filter changes. AcceptModal maps the selected Ids back to the source items and sets the
 * modal's task result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TelviVo.DataAccess.Enums;
using TelviVo.DataModel.Enum;
using TelviVo.Extensions;
using TelviVo.Properties;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class ListItemsVM<T> : ModalViewModelBase<List<T>>
    {
        #region Private Fields
        
        /// <summary>
        /// Zero or negative means no paging: every item is displayed.
        /// </summary>
        private int _pageSize;
        private int _pageCount;
        /// <summary>
        /// The source items in caller order; AcceptModal searches these to return the original
        /// objects rather than wrappers.
        /// </summary>
        private List<T> _allListItems;
        /// <summary>
        /// Master list of wrappers. Every displayed collection is built from these same instances,
        /// so IsSelected set on a visible row is seen here too.
        /// </summary>
        private List<GenericListItem> _allGenericListItems;
        private ObservableCollection<GenericListItem> _displayedGenericListItems;
        private List<string> _idValuePropertyList;
        private List<string> _displayNameValuePropertyList;
        private string _filterText;
        private string _placeholderFilterText;
        
        #endregion

        #region Binding Properties

        public ObservableCollection<GenericListItem> DisplayedGenericListItems
        {
            get => _displayedGenericListItems;
            set
            {
                _displayedGenericListItems = value;
                NotifyPropertyChanged(nameof(DisplayedGenericListItems));
            }
        }
        
        public ICommand ListItemTappedCommand { get; private set; }
        public ICommand ClearSelectedItemsButtonCommand { get; private set; }
        
        public string HeaderText { get; set; }
        /// <summary>
        /// Computed, and the DisplayedGenericListItems setter does not raise its change, so
        /// CreateListItems and OnFilterTextChanged notify it explicitly.
        /// </summary>
        public bool ListHasDisplayValues => DisplayedGenericListItems != null && DisplayedGenericListItems.Count > 0;
        public bool FilterTextHasValue => !string.IsNullOrWhiteSpace(FilterText);
        
        public bool EnableMultiSelect { get; set; }
        public bool EnableFiltering { get; set; }
        public string FilterText
        {
            get => _filterText;
            set
            {
                // The field is set before OnFilterTextChanged because that method reads
                // _filterText rather than the incoming value.
                _filterText = value;
                OnFilterTextChanged();
                NotifyPropertyChanged(nameof(FilterText));
            }
        }

        public string PlaceholderFilterText
        {
            get => _placeholderFilterText;
            set
            {
                _placeholderFilterText = value;
                NotifyPropertyChanged(nameof(PlaceholderFilterText));
            }
        }
        
        public ICommand ClearFilterTappedCommand { get; private set; }
        
        public int CornerRadius
        {
            get
            {
                // Android gets a radius of 14; every other platform gets 8.
                if (Xamarin.Forms.Device.RuntimePlatform == OperatingSystem.Android)
                {
                    return 14;
                }

                return 8;
            }
        }
        #endregion
        
        #region Constructors
        
        /// <summary>
        /// Field initializers run before the constructor body, so this is ready when the property
        /// paths are split below.
        /// </summary>
        private char[] delimiter = new char[] { '.' };
        
        public ListItemsVM(List<T> listItems,
            string displayValuePropertyName,
            string idValuePropertyName,
            List<int> selectedItemIds = null,
            bool enableMultiSelect = false,
            bool enableFiltering = false,
            int pageSize = 0,
            string pageTitle = "",
            string headerText = "")
        {
            EnableMultiSelect = enableMultiSelect;
            EnableFiltering = enableFiltering;
            PlaceholderFilterText = "Begin typing to filter the list...";

            ModalEmptyStateMessage = "No Values Found";
            HeaderText = headerText;
            ModalTitle = pageTitle;

            _pageSize = pageSize;
            // A path such as "Address.City" becomes ["Address", "City"]; a path with no dot
            // becomes a one-element list.
            _idValuePropertyList = idValuePropertyName.Split(delimiter).ToList();
            _displayNameValuePropertyList = displayValuePropertyName.Split(delimiter).ToList();
            _allListItems = listItems;

            RegisterCommands();
            // A null selection list is swapped for an empty one, so Contains works and nothing
            // starts selected.
            CreateListItems(selectedItemIds ?? new List<int>());
        }
        #endregion
        
        #region Private Methods
        private void RegisterCommands()
        {
            ListItemTappedCommand = new Command<GenericListItem>(ListItemSelected);
            ClearSelectedItemsButtonCommand = new Command(ClearSelectedItems);
            ClearFilterTappedCommand = new Command(ClearFilterText);
        }
        
        private void CreateListItems(List<int> selectedItemIds)
        {
            _allGenericListItems = new List<GenericListItem>();
            
            foreach (var item in _allListItems)
            {
                var genericListItem = new GenericListItem()
                {
                    DisplayValue = _displayNameValuePropertyList.GetPropertyName(item),
                    Id = _idValuePropertyList.GetIdByPropertyName(item)
                };
                
                // Matching is by Id only, so if several source items share an Id that is in the
                // list, all of them start selected.
                genericListItem.IsSelected = selectedItemIds.Contains(genericListItem.Id);
                _allGenericListItems.Add(genericListItem);
            }
            
            InitializeDisplayedListItems();
            NotifyPropertyChanged(nameof(ListHasDisplayValues));
        }

        private void InitializeDisplayedListItems()
        {
            // With a page size of 20 and 45 items, only the first 20 are shown; 5 items with the
            // same page size shows all 5.
            if (_pageSize > 0)
            {
                _pageCount = 1;
                DisplayedGenericListItems = new ObservableCollection<GenericListItem>(_allGenericListItems.Take(_pageSize));
            }
            else
            {
                DisplayedGenericListItems = new ObservableCollection<GenericListItem>(_allGenericListItems);
            }
        }
        
        private void ListItemSelected(GenericListItem selectedItem)
        {
            if (selectedItem != null)
            {
                // Multi-select toggles the tapped row. Single-select first clears every item,
                // including rows hidden by the filter, then selects the tapped one, so tapping the
                // selected row again leaves it selected.
                if (EnableMultiSelect)
                {
                    selectedItem.IsSelected = !selectedItem.IsSelected;
                }
                else
                {
                    ClearSelectedItems();
                    selectedItem.IsSelected = true;
                }
            }
        }

        private void ClearSelectedItems()
        {
            // This walks the master list, not only the displayed rows, so selections hidden by the
            // current filter are cleared too.
            foreach (var genericListItem in _allGenericListItems)
            {
                genericListItem.IsSelected = false;
            }
        }
        
        private void OnFilterTextChanged()
        {
            // The match is a case-insensitive substring test, so "ab" matches "Cab" and "ABC". A
            // filter ignores the page size and shows every match; empty text brings back the first
            // page, or the full list.
            if (_filterText.Length > 0)
            {
                var filterTextToLower = _filterText.ToLower();
                DisplayedGenericListItems = new ObservableCollection<GenericListItem>(_allGenericListItems.Where(x => x.DisplayValue.ToLower().Contains(filterTextToLower)).ToList());
            }
            else
            {
                InitializeDisplayedListItems();
            }
            
            NotifyPropertyChanged(nameof(FilterTextHasValue));
            NotifyPropertyChanged(nameof(ListHasDisplayValues));
        }
        
        private void ClearFilterText()
        {
            // Going through the property rather than the field runs OnFilterTextChanged, so the
            // list resets and the dependent bindings are notified.
            FilterText = "";
        }
        
        public override void AcceptModal()
        {
            if (_taskCompletionSource != null)
            {
                // Results follow master-list order, not the order in which items were tapped.
                var selectedItems = _allGenericListItems.Where(x => x.IsSelected).ToList();
                
                var selectedItemList = new List<T>();
                foreach (var item in selectedItems)
                {
                    // If two source items share an Id, the first one is returned for each selected
                    // wrapper that has that Id.
                    var itemToAdd = _allListItems.FirstOrDefault(x => _idValuePropertyList.GetIdByPropertyName(x) == item.Id);

                    if (itemToAdd != null)
                    {
                        selectedItemList.Add(itemToAdd);
                    }
                }
                
                ModalClosedCleanly = true; 
                _taskCompletionSource.SetResult(selectedItemList);  
                // Clearing the source means a repeated accept does nothing; calling SetResult a
                // second time on a completed TaskCompletionSource would throw.
                _taskCompletionSource = null; 
            }
        }
        #endregion
    }

    /// <summary>
    /// IsSelected raises change notification so that rows update when the selection changes in
    /// code, such as through ClearSelectedItems or single-select, as well as on a tap.
    /// </summary>
    public class GenericListItem : ViewModelBase
    {
        public string DisplayValue { get; set; }
        public int Id { get; set; }
        
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
