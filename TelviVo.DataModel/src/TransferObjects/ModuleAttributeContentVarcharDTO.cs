/*
 * Wraps one varchar module attribute value as IContent, keeping null as null and storing any other
 * input as its ToString form. It mirrors the text content DTO except for its own id and entity.
 */
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentVarcharDTO : IContent
    {
        public int ModuleAttributeContentVarcharId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public string Value { get; set; }

        public int Id
        {
            get { return ModuleAttributeContentVarcharId; }
        }
        public int ContentId
        {
            get
            {
                return ModuleAttributeContentId;
            }
            set
            {
                ModuleAttributeContentId = value;
            }
        }

        public object value
        {
            get { return Value; }
            // Non-null input is stored through ToString, so a boolean true becomes "True" and a
            // decimal uses the current culture's separator.
            set { Value = value == null ? null : value.ToString(); }
        }
        public bool ValueEquals(object entity)
        {
            // Only a string or null is accepted; null equals a null Value, and the match is
            // ordinal and case-sensitive.
            var str = (string)entity;
            return (Value == str);
        }
        public ModuleAttributeContentVarcharDTO()
        { }

        public ModuleAttributeContentVarcharDTO(ModuleAttributeContentVarchar entity)
        {
            ModuleAttributeContentVarcharId = entity.ModuleAttributeContentVarcharId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentVarchar ToEntity()
        {
            return new ModuleAttributeContentVarchar
            {
                ModuleAttributeContentVarcharId = ModuleAttributeContentVarcharId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
