/*
 * An expandable panel row for one survey manager entry. It wraps the entry's module content and
 * builds one child row per survey instance, each tied to the content's id. The panel height is
 * RowCount times RowHeight, so at 90 per row three instances give a height of 270.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviVo.ViewModel
{
    public class SurveyManagerListItem : AnimatedPanelVMBase
    {
        public SurveyManagerDTO SurveyManagerDto { get; set; }
        public ModuleContentVM ModuleContent { get; set; }
        public ObservableCollection<SurveyManagerSurveyInstanceListItemVM> SurveyInstances { get; set; }

        public SurveyManagerListItem(SurveyManagerDTO surveyManagerDto, ModuleHydratedDTO hydratedModule)
        {
            SurveyManagerDto = surveyManagerDto;
            ModuleContent = new ModuleContentVM(SurveyManagerDto.ModuleContent, hydratedModule);
            SurveyInstances = new ObservableCollection<SurveyManagerSurveyInstanceListItemVM>(SurveyManagerDto.SurveyInstances.Select(x => new SurveyManagerSurveyInstanceListItemVM(x, ModuleContent.ModuleContentId)));
            AnimationDuration = 500;
            RowHeight = 90;
            RowCount = SurveyInstances.Count;
            // The panel can expand only when there is at least one instance.
            CanExpandPanel = SurveyManagerDto.SurveyInstances.Count > 0;
        }

        public override void UpdateAnimationPropertiesBeforeExpand()
        {
            RowCount = SurveyInstances.Count;
            CanExpandPanel = RowCount > 0;
            // This runs before the toggle. An expanded panel targets 0 to collapse, and a
            // collapsed one targets the full height. The row count is read again because the
            // collection may have changed since construction.
            PanelHeight = PanelIsExpanded ? 0 : RowCount * RowHeight;
        }

        public override void UpdateAnimationPropertiesBeforeChangeHeight()
        {
            RowCount = SurveyInstances.Count;
            // The full height is recomputed from the current instance count, whatever the
            // expansion state.
            PanelHeight = RowCount * RowHeight;
        }
    }
}
