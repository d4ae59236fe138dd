/*
 * Pairs a hydrated module with a hydrated module content for one response.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.MobileEntities
{
    public class WorkOrderSidebarDTO {
        public ModuleHydratedDTO Module { get; set; }
        public ModuleContentHydratedDTO ModuleContent { get; set; }
    }
}
