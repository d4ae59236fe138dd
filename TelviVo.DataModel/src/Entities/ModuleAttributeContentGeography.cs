using TelviVo.DataModel.MobileEntities;

namespace TelviVo.DataModel.Entities
{
    /// <summary>
    /// Geography value attached to a module attribute content record, exposed through IContent so
    /// callers can read and write it as a plain object.
    /// </summary>
    public class ModuleAttributeContentGeography : IContent
    {
        public int Id
        {
            get { return this.ModuleAttributeContentGeographyId; }
        }
        public int ContentId
        {
            get { return this.ModuleAttributeContentId; }
            set { this.ModuleAttributeContentId = value; }
        }

        /// <summary>
        /// Get the Value as an object so its type can be changed
        /// during deserialisation
        /// </summary>
        public object value
        {
            get { return this.Value; }
            set { this.Value = (DbGeography)value; }
        }

        /// <summary>
        /// Check whether the values of two objects are the same
        /// </summary>
        /// <param name="entity">Entity to compare</param>
        /// <returns></returns>
        public bool ValueEquals(object entity)
        {
            return (this.Value == (DbGeography)entity);
        }

        public int ModuleAttributeContentGeographyId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public DbGeography Value { get; set; }
    }
}
