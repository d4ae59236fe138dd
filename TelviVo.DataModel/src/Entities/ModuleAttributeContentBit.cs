/*
 * Stores one bool for a ModuleAttributeContent and exposes it boxed through IContent. ContentId
 * reads and writes ModuleAttributeContentId.
 */
namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeContentBit : IContent
    {
        public int ModuleAttributeContentBitId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public bool Value { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }

        public int Id => ModuleAttributeContentBitId;
        public int ContentId {
            get { return ModuleAttributeContentId; }
            set { ModuleAttributeContentId = value;}
        }

        public object value => Value;

        /// <summary>
        /// Unboxes the argument as bool, so a null or a boxed value of another type throws instead
        /// of returning false.
        /// </summary>
        public bool ValueEquals(object entity) => Value == (bool)entity;
    }
}
