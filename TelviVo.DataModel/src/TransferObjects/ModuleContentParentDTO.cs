/*
 * Carries a module content's ids, an optional display attribute id and a flag named IsPrimary.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleContentParentDTO
    {
        public int ModuleContentId { get; set; }

        public int ModuleId { get; set; }

        public int? DisplayModuleAttributeId { get; set; }

        public bool IsPrimary { get; set; }
    }
}
