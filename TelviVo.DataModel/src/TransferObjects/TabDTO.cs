using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A tab of a module layout with its panels.
    /// </summary>
    public class TabDTO
    {
        public int TabId { get; set; }
        public int? ParentTabId { get; set; }
        public int? GalralinModuleAttributeId { get; set; }
        public int TabTypeId { get; set; }
        public int DisplayOrder { get; set; }
        public List<PanelDTO> Panels { get; set; } = new List<PanelDTO>();
    }
}
