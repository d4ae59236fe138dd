/*
 * Names a date interval with a description, its own Guid and audit columns, and gathers the
 * ConditionValueDateInterval rows that point to it, starting with an empty set.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class DateInterval
    {
        public DateInterval()
        {
            this.ConditionValueDateInterval = new HashSet<ConditionValueDateInterval>();
        }
    
        public int DateIntervalId { get; set; }
        public System.Guid DateIntervalGuid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual System.Collections.Generic.ICollection<ConditionValueDateInterval> ConditionValueDateInterval { get; set; }
    }
}
