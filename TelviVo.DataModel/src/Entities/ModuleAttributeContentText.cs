/*
 * Stores one string for a ModuleAttributeContent and exposes it through IContent, with ContentId
 * mapped onto ModuleAttributeContentId.
 */
namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeContentText : IContent
    {
        public int ModuleAttributeContentTextId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public string Value { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }

        public int Id => ModuleAttributeContentTextId;
        public int ContentId {
            get { return ModuleAttributeContentId; }
            set { ModuleAttributeContentId = value;}
        }

        public object value => Value;

        /// <summary>
        /// Uses string ==, an ordinal, case-sensitive comparison. A null argument matches a null
        /// Value, and a non-string argument throws on the cast.
        /// </summary>
        public bool ValueEquals(object entity) => Value == (string)entity;
    }
}
