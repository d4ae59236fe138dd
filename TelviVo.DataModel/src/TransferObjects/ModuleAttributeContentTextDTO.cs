/*
 * Wraps one text module attribute value as IContent. Whatever is assigned through the untyped
 * property is stored as its string form, and the value is copied to and from the matching entity.
 */
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentTextDTO : IContent
    {
        public int ModuleAttributeContentTextId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public string Value { get; set; }

        public int Id
        {
            get { return ModuleAttributeContentTextId; }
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
        /// <summary>
        /// Non-null input is stored via ToString, so an int 42 becomes "42" and a DateTime takes
        /// the current culture's format.
        /// </summary>
        public object value
        {
            get { return Value; }
            // Like the varchar form, a null value is stored as null.
            set { Value = value == null ? null : value.ToString(); }
        }
        public bool ValueEquals(object entity)
        {
            // A non-string argument throws InvalidCastException on the cast; null is allowed and
            // equals a null Value. The comparison is ordinal and case-sensitive.
            var str = (string)entity;
            return (Value == str);
        }
        public ModuleAttributeContentTextDTO()
        { }

        public ModuleAttributeContentTextDTO(ModuleAttributeContentText entity)
        {
            ModuleAttributeContentTextId = entity.ModuleAttributeContentTextId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentText ToEntity()
        {
            return new ModuleAttributeContentText
            {
                ModuleAttributeContentTextId = ModuleAttributeContentTextId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
