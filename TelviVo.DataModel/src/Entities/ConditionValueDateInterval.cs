/*
 * Attaches to a condition a Quantity paired with a DateInterval row, referenced by DateIntervalId,
 * with its own Guid and audit columns; it has no behaviour.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class ConditionValueDateInterval
    {
        public int ConditionValueDateIntervalId { get; set; }
        public System.Guid ConditionValueDateIntervalGuid { get; set; }
        public int ConditionId { get; set; }
        public int Quantity { get; set; }
        public int DateIntervalId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual DateInterval DateInterval { get; set; }
        public virtual Condition Condition { get; set; }
    }
}
