/*
 * Exposes the work-order creation view model as a tab, forwarding module and content unchanged to
 * its base.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.ViewModel
{
    public class WorkOrderTabVM : CreateWorkOrdersVM
    {
        public WorkOrderTabVM(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent) : base(module, moduleContent)
        {
        }
    }
}
