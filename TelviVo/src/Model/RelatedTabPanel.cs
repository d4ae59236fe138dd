/*
 * An expandable panel listing a module's related contents, with its height sized from the number
 * of content rows.
 */
using System.Collections.Generic;
using TelviVo.DataModel.TransferObjects;
using TelviVo.ViewModel;
using Xamarin.Forms;
using TelviVo.View;
using TelviVo.DataModel.Entities;

namespace TelviVo.Model
{
    public class RelatedTabPanel : AnimatedPanelVMBase
    {
        public string Name { get; set; }

        public ModuleHydratedDTO HydratedModule { get; set; }

        public IList<ModuleContentVM> ModuleContents { get; set; }

        public RelatedTabPanel(string name, ModuleHydratedDTO module, IList<ModuleContentVM> moduleContents)
		{
            Name = name;
            HydratedModule = module;
            ModuleContents = moduleContents;

            AnimationDuration = 500;
            RowHeight = 50;
            // Count is read here without a null check, so moduleContents must be non-null at
            // construction.
            RowCount = ModuleContents.Count;
            CanExpandPanel = ModuleContents?.Count > 0;
        }

        public override void UpdateAnimationPropertiesBeforeExpand()
        {
            RowCount = ModuleContents?.Count ?? 0;
            CanExpandPanel = ModuleContents?.Count > 0;
            // Sets the target height for the toggle: 0 when collapsing, otherwise rows times
            // RowHeight. For example, 4 rows at 50 give 200.
            PanelHeight = PanelIsExpanded ? 0 : RowCount * RowHeight;
        }
    }
}
