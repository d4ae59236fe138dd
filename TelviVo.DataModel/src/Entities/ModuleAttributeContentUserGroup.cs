/*
 * Holds one int Value for a ModuleAttributeContent. It implements no interface and has no Id,
 * ContentId or comparison members.
 */
namespace TelviVo.DataModel.Entities
{
    public class ModuleAttributeContentUserGroup
    {
        public int ModuleAttributeContentUserGroupId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public int Value { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }
    }
}
