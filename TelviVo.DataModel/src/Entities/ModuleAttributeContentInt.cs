/*
 * Stores one int for a ModuleAttributeContent and exposes it boxed through IContent, with
 * ContentId mapped onto ModuleAttributeContentId.
 */
namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeContentInt : IContent
    {
        public int ModuleAttributeContentIntId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public int Value { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }

        public int Id => ModuleAttributeContentIntId;
        public int ContentId {
            get { return ModuleAttributeContentId; }
            set { ModuleAttributeContentId = value;}
        }

        public object value => Value;

        /// <summary>
        /// Needs a boxed int. A boxed long or short throws InvalidCastException even when the
        /// number would fit.
        /// </summary>
        public bool ValueEquals(object entity) => Value == (int)entity;
    }
}
