/*
 * Wraps the SI7 work-order creation view model for use as a tab, passing the module and its
 * content unchanged to the base constructor and giving the tab a fixed title.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.ViewModel
{
    public class SI7WorkOrderTabVM : CreateSI7WorkOrdersVM
    {
        public string _TitleSI7 { get; set; }
        /// <summary>
        /// Reads and writes the same storage as _TitleSI7, so setting either one changes both.
        /// </summary>
        public string TitleSI7
        {
            get
            {
                return _TitleSI7;
            }
            set
            {
                _TitleSI7 = value;
            }
        }
        public SI7WorkOrderTabVM(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent) : base(module, moduleContent)
        {
            TitleSI7 = "SI7 Work Order";
        }
    }
}
