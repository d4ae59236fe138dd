/*
 * Stores a string Value and a ShortValue for a ModuleAttributeContent, with ContentId mapped onto
 * ModuleAttributeContentId.
 */
namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeContentVarchar : IContent
    {
        public int ModuleAttributeContentVarcharId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public string Value { get; set; }
        public string ShortValue { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }

        public int Id => ModuleAttributeContentVarcharId;
        public int ContentId {
            get { return ModuleAttributeContentId; }
            set { ModuleAttributeContentId = value;}
        }

        /// <summary>
        /// Only Value is exposed here and compared below; ShortValue is read by neither.
        /// </summary>
        public object value => Value;

        /// <summary>
        /// Ordinal, case-sensitive string equality. A non-string argument throws on the cast.
        /// </summary>
        public bool ValueEquals(object entity) => Value == (string)entity;
    }
}
