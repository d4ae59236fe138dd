/*
 * Backs a tab that shows records related to one content record of a module. The constructor finds
 * the other modules linked to that module, keeps those in the current user's module list, and
 * selects the first one. Selecting a module resets the filters and, on a background task, fetches
 * all related records into RelatedTabPanelAllRecords. SearchReports then rebuilds RelatedTabPanels
 * by filtering that cached set locally by SearchText and by status. Errors while building panels
 * are reported to App Center, logged, and shown through Message.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class RelatedTabVM : ViewModelBase
    {
        private ModuleHydratedDTO _module;
        private ModuleContentDTO _moduleContent;
        private ModuleHydratedDTO _selectedModule;
        private ObservableCollection<ModuleHydratedDTO> _hydratedModules;
        private bool _loadingContent;
        private string _message;
        private ObservableCollection<RelatedTabPanel> _relatedTabPanels;
        private ObservableCollection<RelatedTabPanel> _relatedTabPanelAllRecords;

        public ModuleHydratedDTO SelectedModule
        {
            get => _selectedModule;
            set
            {
                // Only a different module triggers a reload; assigning the same module again just
                // raises the change notification.
                if (value != _selectedModule)
                {
                    UpdateSearch(value);
                }

                _selectedModule = value;
                NotifyPropertyChanged();
            }
        }
        public ObservableCollection<ModuleHydratedDTO> HydratedModules
        {
            get => _hydratedModules;
            set
            {
                _hydratedModules = value;
                NotifyPropertyChanged();
            }
        }
        public bool LoadingContent
        {
            get => _loadingContent;
            set
            {
                _loadingContent = value;
                NotifyPropertyChanged();
            }
        }
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Computed, so it has no setter notification; UpdateRelatedTabAfterModuleChanged raises it
        /// by name. It is true only when the full set is loaded and at least one of its panels has
        /// content.
        /// </summary>
        public bool ShowRelatedContent
        {
            get
            {
                if (RelatedTabPanelAllRecords != null)
                {
                    return RelatedTabPanelAllRecords.Any(x => x.ModuleContents.Count > 0);
                }

                return false;
            }

        }
        public bool HasRelatedModules
        {
            // Computed as well; the constructor raises its notification by name in the no-modules
            // case.
            get => HydratedModules != null && HydratedModules.Count > 0;
        }
        public ObservableCollection<RelatedTabPanel> RelatedTabPanels
        {
            get => _relatedTabPanels;
            set
            {
                _relatedTabPanels = value;
                NotifyPropertyChanged();
            }
        }
        public ObservableCollection<RelatedTabPanel> RelatedTabPanelAllRecords
        {
            get => _relatedTabPanelAllRecords;
            set
            {
                _relatedTabPanelAllRecords = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// SearchText's getter turns null into "", so the Contains calls in the filters never
        /// receive null.
        /// </summary>
        public string _searchText { get; set; }
        public string SearchText
        {
            get => _searchText ?? "";
            set
            {
                _searchText = value;
                NotifyPropertyChanged();
            }
        }
        public ICommand TextChangeInSearchCommand { get; set; }
        bool _isInactiveIncluded;

        public bool IsInactiveIncluded
        {
            get { return _isInactiveIncluded; }
            set
            {
                _isInactiveIncluded = value;
                NotifyPropertyChanged();
            }
        }


        public ICommand SearchReportsCommand { get; set; }
        public ICommand IsInactiveCommand
        {
            // Each read creates a new command that flips IsInactiveIncluded and filters again.
            get { return new Xamarin.Forms.Command(IsInactiveSelected); }
        }

        public RelatedTabVM(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent)
        {
            IsInactiveIncluded = false;
            SearchReportsCommand = new Xamarin.Forms.Command(SearchReports);
            TextChangeInSearchCommand = new Xamarin.Forms.Command(SearchReports);
            _module = module;
            _moduleContent = moduleContent;
            // Each link yields the id on its other side. A link with Left 5 and Right 9 yields 9
            // when this module is 5, and 5 when it is 9. Distinct drops repeats, and only ids in
            // the user's module list remain.
            var moduleIdsWithSurveys = SqlUoW.Modules.GetAllForUser().Select(x => x.ModuleId).ToList();
            var relatedModuleIds = module.ModuleModulesChildren.Select(x =>
            {
                return x.LeftModuleId == module.Module.ModuleId ? x.RightModuleId : x.LeftModuleId;
            }).Distinct().Where(x => moduleIdsWithSurveys.Contains(x)).ToList();

            HydratedModules = ModuleService.GetHydratedModulesById(relatedModuleIds);
            if (HydratedModules.Count > 0)
            {
                // Going through the property setter runs UpdateSearch, which starts loading the
                // first module's records.
                SelectedModule = HydratedModules.FirstOrDefault();
            }
            else
            {
                Message = "No Related Modules Found.";
                // HasRelatedModules has no setter, so the empty result must be announced by name.
                NotifyPropertyChanged("HasRelatedModules");
            }

        }

        /// <summary>
        /// Filtering mode reads only the cached RelatedTabPanelAllRecords and makes no service
        /// call.
        /// </summary>
        private async void SearchReports()
        {
            var panels = await CreateRelatedContentPanels(SelectedModule, true);
            RelatedTabPanels = new ObservableCollection<RelatedTabPanel>(panels);
        }

        private void IsInactiveSelected()
        {
            IsInactiveIncluded = !IsInactiveIncluded;
            SearchReports();
        }


        private void UpdateSearch(ModuleHydratedDTO module)
        {
            // With no module, only a message is set and nothing is loaded.
            if (module == null)
            {
                Message = "No Related Module Selected.";
                return;
            }

            Task.Run(async () =>
            {

                LoadingContent = true;
                // Each newly selected module starts with an empty search and with inactive records
                // hidden.
                IsInactiveIncluded = false;
                SearchText = "";
                Message = "Loading Related Records";
                var panels = await CreateRelatedContentPanels(module);
                // If another module was selected while this fetch ran, this result is dropped and
                // the newer selection's task fills the lists.
                if (module != SelectedModule)
                {
                    return;
                }
                RelatedTabPanelAllRecords = new ObservableCollection<RelatedTabPanel>(panels);
                // Fills the visible panels from the full set just stored, using the filters reset
                // above.
                SearchReports();
                UpdateRelatedTabAfterModuleChanged();

                LoadingContent = false;
            });


        }

        private void UpdateRelatedTabAfterModuleChanged()
        {
            Message = ShowRelatedContent ? "" : "No Related Records Found.";
            NotifyPropertyChanged("ShowRelatedContent");
        }

        private async Task<List<RelatedTabPanel>> CreateRelatedContentPanels(ModuleHydratedDTO module, bool isSearching = false)
        {
            var panels = new List<RelatedTabPanel>();

            try
            {
                var moduleIdsWithSurveys = SqlUoW.Modules.GetAllForUser().Select(x => x.ModuleId).ToList();
                // Uses the links of the module given to the constructor, keeping those where the
                // selected module is one side and the other side is in the user's list. Both
                // directions are collected, and Distinct drops repeated link objects.
                var moduleModules = _module.ModuleModulesChildren.Where(x => x.LeftModuleId == module.Module.ModuleId && moduleIdsWithSurveys.Contains(x.RightModuleId)).ToList();
                moduleModules.AddRange(_module.ModuleModulesChildren.Where(x => x.RightModuleId == module.Module.ModuleId && moduleIdsWithSurveys.Contains(x.LeftModuleId)).ToList());

                foreach (var moduleModule in moduleModules.Distinct())
                {
                    // Fetch mode runs one service search per link, passing the link id and this
                    // tab's content id, and builds one panel per link.
                    if (!isSearching)
                    {
                        var moduleContents = await SearchRequestService.Search(SearchRequestService.GetRelatedModuleContentSearchRequest(moduleModule.ModuleModuleId, _moduleContent.ModuleContentId, module),
                        module, SearchType.RelatedModuleContent);
                        panels.Add(new RelatedTabPanel(moduleModule.Name, SelectedModule, moduleContents));
                    }
                    else
                    {
                        var moduleContents = new List<ModuleContentVM>();
                        if (IsInactiveIncluded)
                        {
                            // A record matches when any attribute value contains the search text,
                            // compared in lower case. An empty search text matches every record
                            // that has at least one attribute. Records are taken from all cached
                            // panels whose Name equals the link's name.
                            moduleContents = RelatedTabPanelAllRecords.SelectMany(panel => panel.ModuleContents.Where(
                              mc => mc.ModuleAttributeContent.Any(mac => mac.Value.ToLower().Contains(SearchText.ToLower()))
                              && panel.Name == moduleModule.Name)).ToList();
                        }
                        else
                        {
                            // Also requires an attribute named Status whose value is Active,
                            // ignoring case. For example, a record with Status Inactive is left
                            // out here even when its text matches, and is kept only when inactive
                            // records are included.
                            moduleContents = RelatedTabPanelAllRecords.SelectMany(panel => panel.ModuleContents.Where(
                                    mc => mc.ModuleAttributeContent.Any(mac => mac.Value.ToLower().Contains(SearchText.ToLower())) &&
                                    mc.ModuleAttributeContent.Any(mac => mac.Name.Equals("Status", StringComparison.OrdinalIgnoreCase)
                                    && mac.Value.Equals("Active", StringComparison.OrdinalIgnoreCase))
                                    && panel.Name == moduleModule.Name)).ToList();
                        }
                        panels.Add(new RelatedTabPanel(moduleModule.Name, SelectedModule, moduleContents.ToList()));
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures are reported to App Center with this tag, logged, and shown to the
                // user.
                var Attributes = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in RelatedTabVM:CreateRelatedContentPanels Method." }
                };

                Crashes.TrackError(ex, Attributes);
                Message = "Unable to Display Related Content.";
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in RelatedTabVM:CreateRelatedContentPanels Method",
                    Ex = ex
                });
            }
            // After a failure, the panels built before it are still returned, so the list may be
            // partial or empty.
            return panels;
        }

    }
}
