/*
 * Stores one decimal for a ModuleAttributeContent and exposes it boxed through IContent. ContentId
 * maps onto ModuleAttributeContentId.
 */
namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeContentDecimal : IContent
    {
        public int ModuleAttributeContentDecimalId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public decimal Value { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }

        public int Id => ModuleAttributeContentDecimalId;
        public int ContentId {
            get { return ModuleAttributeContentId; }
            set { ModuleAttributeContentId = value;}
        }

        public object value => Value;
        /// <summary>
        /// decimal == compares numeric value, so 1.0m equals 1.00m. A boxed int or double argument
        /// throws on the unbox.
        /// </summary>
        public bool ValueEquals(object entity) => Value == (decimal)entity;
    }
}
