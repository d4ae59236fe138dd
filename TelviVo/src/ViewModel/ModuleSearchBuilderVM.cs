/*
 * Drives the module search builder. The constructor loads modules that have both attributes and
 * surveys, then preselects the one whose id matches the "Location ModuleId" global setting, or
 * else the first. Selecting a different module builds a fresh request and a filtered, name-sorted
 * attribute list, and discards existing condition rows. New rows are bound to that attribute list.
 * Search copies the completed rows into the request and opens the results page. Reset, confirmed
 * when filters exist, clears the rows and rebuilds the request.
 */
using Newtonsoft.Json;
using TelviVo.DataAccess;
using TelviVo.DataModel;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Services;
using TelviVo.SQLiteAccess;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class ModuleSearchBuilderVM : ViewModelBase
    {
        private ObservableCollection<ModuleHydratedDTO> _hydratedModules;
        private ModuleHydratedDTO _selectedModule;
        /// <summary>
        /// This is a public field, so it raises no change notification. SelectedModuleChanged sets
        /// it, and every row added afterwards is built from it.
        /// </summary>
        public List<ModuleAttributeDTO> SearchableModuleAttributes;
        private ObservableCollection<AdvancedSearchConditionListItem> _searchConditions;



        public ObservableCollection<ModuleHydratedDTO> HydratedModules
        {
            get  => _hydratedModules;
            set
            {
                _hydratedModules = value;
                NotifyPropertyChanged(nameof(HydratedModules));
            }
        }

        public ModuleHydratedDTO SelectedModule
        {
            get => _selectedModule;
            set
            {
                // The rebuild runs before the field is updated. Reassigning the same module, or
                // null, keeps the current request and conditions.
                if (value != null && value != _selectedModule)
                {
                    SelectedModuleChanged(value);
                }
                _selectedModule = value;
                NotifyPropertyChanged(nameof(SelectedModule));
            }
        }

        public ObservableCollection<AdvancedSearchConditionListItem> SearchConditions
        {
            get => _searchConditions;
            set
            {
                _searchConditions = value;
                NotifyPropertyChanged(nameof(SearchConditions));
            }
        }

        public ModuleContentSearchRequest Request { get; set; }

        /// <summary>
        /// HasFilters is computed, so every change to SearchConditions is followed by an explicit
        /// notification for it.
        /// </summary>
        public bool HasFilters => Request != null && SearchConditions.Count > 0;

        /// <summary>
        /// Each read of these properties creates a new Command instance.
        /// </summary>
        public System.Windows.Input.ICommand AddFilterConditionCommand => new Command(AddFilterCondition);
        public System.Windows.Input.ICommand SearchCommand => new Command(Search);
        public System.Windows.Input.ICommand ResetCommand => new Command(Reset);

        public ModuleSearchBuilderVM()
        {
            // The null-conditional chain makes a null module or a null attribute or survey list
            // count as excluded.
            HydratedModules = new ObservableCollection<ModuleHydratedDTO>(ModuleService.GetAllHydratedModules().Where(x => x?.Module?.ModuleAttributes?.Count > 0 && x?.Module?.ModuleSurveys?.Any() == true));
            SearchConditions = new ObservableCollection<AdvancedSearchConditionListItem>();
            var locationModuleIdSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId");
            // The setting value must parse as an integer and at least one module must pass the
            // filter. Otherwise int.Parse or First throws.
            SelectedModule = HydratedModules.FirstOrDefault(x => x.Module.ModuleId == int.Parse(locationModuleIdSetting.Value)) ?? HydratedModules.First();
        }

        /// <summary>
        /// The new request starts on page 1 with 25 results per page, joins conditions with And,
        /// and has no conditions yet. Its display fields are every attribute flagged for mobile
        /// search or marked primary.
        /// </summary>
        private ModuleContentSearchRequest BuildNewSearchRequest(ModuleHydratedDTO module)
        {
            ModuleContentSearchRequest request = new ModuleContentSearchRequest
            {
                SortDescending = false,
                Page = 1,
                PageSize = 25,
                Filter = new FilterDTO
                {
                    ModuleId = module.Module.ModuleId,
                    LogicalOperatorId = (int)LogicalOperator.And,
                    Conditions = new List<ConditionDTO>()
                },
                DisplayFields = new List<DisplayFieldDTO>(module.Module.ModuleAttributes
                                .Where(x => x.IsMobileSearch || x.IsPrimaryAttribute)
                                .Select(x => new DisplayFieldDTO { ModuleAttributeId = x.ModuleAttributeId}))
            };

            request.SortAttributes = new List<SortAttributeDTO>
                {
                    new SortAttributeDTO()
                    {
                        // The primary attribute is the sort key when there is one, otherwise the
                        // first attribute. The constructor's filter keeps modules with empty
                        // attribute lists out of the picker.
                        ModuleAttributeId = module.Module.ModuleAttributes.FirstOrDefault(x => x.IsPrimaryAttribute)?.ModuleAttributeId ?? module.Module.ModuleAttributes.First().ModuleAttributeId,
                    }
                };

            return request;
        }

        private void SelectedModuleChanged(ModuleHydratedDTO module)
        {
            Request = BuildNewSearchRequest(module);
            // Only standard, non-deleted, mobile-search attributes with a searchable field type
            // can be chosen.
            SearchableModuleAttributes = module.Module.ModuleAttributes
                                            .Where(x => SearchRequestService.ValidSearchAttributeFieldTypes.Contains((FieldType)x.FieldTypeId)
                                                        && x.ModuleAttributeTypeId == (int)ModuleAttributeType.Standard
                                                        && !x.IsDeleted
                                                        && x.IsMobileSearch)
                                            .OrderBy(x => x.Name)
                                            .ToList();
            // A new collection replaces the old rows, because their attribute ids belong to the
            // previous module.
            SearchConditions = new ObservableCollection<AdvancedSearchConditionListItem>();
            NotifyPropertyChanged(nameof(HasFilters));
            
        }

        private void AddFilterCondition()
        {
            SearchConditions.Add(new AdvancedSearchConditionListItem(new ConditionDTO() { ConditionTypeId = (int)ConditionType.ModuleAttributeCondtion }, SearchableModuleAttributes));
            NotifyPropertyChanged(nameof(HasFilters));
        }

        private async void Search()
        {
            // The conditions list is rebuilt on every run, so repeated searches do not pile up
            // conditions, and paging restarts at 1.
            Request.Filter.Conditions = new List<ConditionDTO>();
            Request.Page = 1;

            // A row counts only if it has an attribute, at least one value, and every value holds
            // data for its value type. For example, with three rows where one has no attribute and
            // one has an empty value, one condition is sent.
            foreach(var c in SearchConditions.Where(x => x.SelectedModuleAttribute != null 
                                                    && x.Condition.ConditionValues.Count > 0 
                                                    && x.Condition.ConditionValues.All(y => SearchRequestService.ConditionHasValue(y, (ConditionValueType)x.Condition.ConditionValueTypeId.Value))))
            {
                Request.Filter.Conditions.Add(SearchRequestService.FormatConditionValuesForSearch(c.Condition));
            }

            // These checks run after the copy. When rows exist but none is complete, the third
            // alert is shown.
            if (SelectedModule == null)
            {
                NotificationService.DialogService.PresentOKAlert("No Module Selected", "You must select a module before running a search.", "Ok");
                return;
            }
            else if (SearchConditions.Count == 0)
            {
                NotificationService.DialogService.PresentOKAlert("No Search Filters Found", "You must have at least one filter before running a search.", "Ok");
                return;
            }
            else if (Request.Filter.Conditions.Count == 0)
            {
                NotificationService.DialogService.PresentOKAlert("No Search Criteria Found", "You must enter search criteria before running a search.", "Ok");
                return;
            }

            // The results page receives this same Request instance.
            await NavigationService.PushAsync(new SearchResultsVM(Request, SelectedModule), $"{SelectedModule.Module.Name} Search Results", false);
        }

        private async void Reset()
        {
            // With no filters, the reset proceeds without asking.
            bool confirmReset = HasFilters;

            if (confirmReset)
            {
                // The returned bool alone decides whether the reset goes ahead.
                confirmReset = await NotificationService.DialogService.PresentOKCancelAlert("Confirm Reset Search", "This action will remove all of your current filters. Are you sure you want to reset the search?", "No", "Yes");
            }

            if (confirmReset)
            {
                SearchConditions = new ObservableCollection<AdvancedSearchConditionListItem>();
                Request = BuildNewSearchRequest(SelectedModule);
                NotifyPropertyChanged(nameof(HasFilters));
            }
        }

    }
}
