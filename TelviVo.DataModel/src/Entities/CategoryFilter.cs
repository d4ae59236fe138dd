/*
 * Places one module attribute among a report's category filters at position OrderBy, with its own
 * Guid, audit columns and navigations to the report and the attribute. It holds data only.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class CategoryFilter
    {
        public int CategoryFilterId { get; set; }
        public System.Guid CategoryFilterGuid { get; set; }
        public int ReportId { get; set; }
        public int ModuleAttributeId { get; set; }
        public int OrderBy { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual Report Report { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }
    }
}
