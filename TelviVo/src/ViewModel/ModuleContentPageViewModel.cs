/*
 * Builds the tabs of a module content page as child view models and cleans them up with the page.
 * With both a module and its content, it reads the module's permissions from SQLite, adds Summary
 * and Survey only when those permissions are set, and always adds Related. It then adds the SI7
 * work order tab when SI7 visibility is on, or otherwise a plain work order tab when the layout
 * calls for one. A null module or content gives an empty tab list. The tabs always appear in the
 * order Summary, Related, Survey, then work orders.
 */
using System;
using Xamarin.Forms;
using TelviVo.DataModel.TransferObjects;
using TelviVo.DataAccess.UoW;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Module content page view model.
    /// </summary>
    public class ModuleContentPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so all instances share it and each constructor run replaces it.
        /// </summary>
        private static TelviVo.SQLiteAccess.Tables.ModulePermission _permissions;
        private ObservableCollection<ViewModelBase> _tabViewModels;
        private DataAccess.UoW.UoW _uow;
        private SQLiteAccess.UoW.UoW _sqlUoW;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        private DataAccess.UoW.UoW _UoW =>
            _uow ?? (_uow = new DataAccess.UoW.UoW());

        public ObservableCollection<ViewModelBase> TabViewModels
        {
            get => _tabViewModels;
            set
            {
                _tabViewModels = value;
                NotifyPropertyChanged(nameof(TabViewModels));
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        private SQLiteAccess.UoW.UoW _SqlUoW =>
            _sqlUoW ?? (_sqlUoW = new SQLiteAccess.UoW.UoW());

        public ModuleContentPageViewModel(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent)
        {
            var tabViewModels = new ObservableCollection<ViewModelBase>();

            if (module != null && moduleContent != null)
            {
                _permissions = SqlUoW.ModulePermissions.GetByModuleId(module.Module.ModuleId);

                // Only add Summary tab if the SummaryTab permission is set
                if (_permissions?.SummaryTab == true)
                {
                    tabViewModels.Add(new SummaryTabVM(module, moduleContent));
                }

                tabViewModels.Add(new RelatedTabVM(module, moduleContent));

                // Only add Survey tab if the SurveyTab permission is set
                if (_permissions?.SurveyTab == true)
                {
                    tabViewModels.Add(new SurveyTabVM(module, moduleContent));
                }

                // SI7 visibility takes precedence, so the two work order tabs never appear
                // together.
                if (_UoW.SI7WorkOrders.SI7Visibility())
                {
                    tabViewModels.Add(new SI7WorkOrderTabVM(module, moduleContent));
                }
                else if (module.Module.ModuleLayouts.Any(x => x.Tabs.Any(t => t.TabTypeId == (int)DataModel.Enum.TabType.WorkOrders)))
                {
                    // Takes the first WorkOrders tab across all layouts and reads its
                    // GalralinModuleAttributeId. The work order tab is added only if that
                    // attribute's content has a first varchar value that is not blank.
                    int? moduleAttributeId = module.Module.ModuleLayouts
                                                   .SelectMany(x => x.Tabs)
                                                   .FirstOrDefault(x => x.TabTypeId == (int)DataModel.Enum.TabType.WorkOrders)
                                                   ?.GalralinModuleAttributeId;

                    if (moduleAttributeId.HasValue)
                    {
                        var value = moduleContent.ModuleAttributeContents
                                                 .FirstOrDefault(x => x.ModuleAttributeId == moduleAttributeId)
                                                 ?.ModuleAttributeContentVarchars;

                        if (value?.Any() == true)
                        {
                            if (!String.IsNullOrWhiteSpace(value.FirstOrDefault()?.Value))
                            {
                                tabViewModels.Add(new WorkOrderTabVM(module, moduleContent));
                            }
                        }
                    }
                }
                
            }

            // Assigned once after the list is built, so bindings get a single change notification.
            TabViewModels = tabViewModels;
        }

        public override void CleanupPage()
        {
            // Each tab runs its own cleanup before the base cleanup; the constructor always
            // assigns TabViewModels, so it is never null here.
            foreach (var vm in TabViewModels)
            {
                vm.CleanupPage();
            }

            base.CleanupPage();
        }
    }
}
