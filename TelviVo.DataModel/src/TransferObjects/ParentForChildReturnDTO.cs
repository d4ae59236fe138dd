/*
 * A plain record of a module id, module content id and module attribute id.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class ParentForChildReturnDTO
    {
        public int ModuleId { get; set; }
        public int ModuleContentId { get; set; }
        public int ModuleAttributeId { get; set; }
    }
}
