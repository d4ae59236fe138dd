/*
 * Maps one user group module attribute value, held as an int, between entity and DTO. Unlike the
 * other typed content DTOs, it does not implement IContent, so it has no Id, ContentId or untyped
 * value members and must be handled through its own type.
 */
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentUserGroupDTO
    {
        public int ModuleAttributeContentUserGroupId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public int Value { get; set; }
        
        public ModuleAttributeContentUserGroupDTO()
        { }

        public ModuleAttributeContentUserGroupDTO(ModuleAttributeContentUserGroup entity)
        {
            ModuleAttributeContentUserGroupId = entity.ModuleAttributeContentUserGroupId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentUserGroup ToEntity()
        {
            return new ModuleAttributeContentUserGroup
            {
                ModuleAttributeContentUserGroupId = ModuleAttributeContentUserGroupId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
