/*
 * Links a Filter to a ModuleModule with IsTargetRightModule and LinkOrder values, plus audit
 * fields. It does not override Equals, so it compares by reference, and two instances holding
 * equal values stay distinct in a HashSet.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class FilterModuleModule
    {
		public int FilterModuleModuleId { get; set; }
		public int FilterId { get; set; }
		public int ModuleModuleId { get; set; }
		public bool IsTargetRightModule { get; set; }
		public int LinkOrder { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
        public virtual Filter Filter { get; set; }
        public virtual ModuleModule ModuleModule { get; set; }
    }
}
