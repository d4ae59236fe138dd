/*
 * Stores one int for a ModuleAttributeContent next to a ValueListValue navigation. It exposes the
 * int boxed through IContent, with ContentId mapped onto ModuleAttributeContentId.
 */
namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeContentValue : IContent
    {
        public int ModuleAttributeContentValueId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public int Value { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }
        public virtual ValueListValue ValueListValue { get; set; }

        public int Id => ModuleAttributeContentValueId;
        public int ContentId {
            get { return ModuleAttributeContentId; }
            set { ModuleAttributeContentId = value;}
        }

        public object value => Value;

        /// <summary>
        /// Compares only the int, so the ValueListValue navigation plays no part. The argument must
        /// be a boxed int.
        /// </summary>
        public bool ValueEquals(object entity) => Value == (int)entity;
    }
}
