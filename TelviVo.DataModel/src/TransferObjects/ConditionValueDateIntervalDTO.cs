/*
 * Transfer object for a condition value given as a quantity of a date interval type, with audit
 * fields. Besides the empty constructor, it can be filled from a ConditionValueDateInterval entity
 * or copied from another DTO. Both of these copy the same eight fields one by one.
 */
using TelviVo.DataModel.Entities;
using System;


namespace TelviVo.DataModel.TransferObjects
{
    public class ConditionValueDateIntervalDTO
    {
        public ConditionValueDateIntervalDTO() { }

        /// <summary>
        /// Reads every field from cvdi, so cvdi must not be null.
        /// </summary>
        public ConditionValueDateIntervalDTO(ConditionValueDateInterval cvdi)
        {
            this.ConditionValueDateIntervalId = cvdi.ConditionValueDateIntervalId;
            this.ConditionId = cvdi.ConditionId;
            this.Quantity = cvdi.Quantity;
            this.DateIntervalId = cvdi.DateIntervalId;
            this.Created = cvdi.Created;
            this.Modified = cvdi.Modified;
            this.CreatedByUserId = cvdi.CreatedByUserId;
            this.LastModifiedByUserId = cvdi.LastModifiedByUserId;
        }
        /// <summary>
        /// All eight fields are value types, so the copy shares no state with cvdi, and a later
        /// change to either leaves the other unchanged.
        /// </summary>
        public ConditionValueDateIntervalDTO(ConditionValueDateIntervalDTO cvdi)
        {
            this.ConditionValueDateIntervalId = cvdi.ConditionValueDateIntervalId;
            this.ConditionId = cvdi.ConditionId;
            this.Quantity = cvdi.Quantity;
            this.DateIntervalId = cvdi.DateIntervalId;
            this.Created = cvdi.Created;
            this.Modified = cvdi.Modified;
            this.CreatedByUserId = cvdi.CreatedByUserId;
            this.LastModifiedByUserId = cvdi.LastModifiedByUserId;
        }
        public int ConditionValueDateIntervalId { get; set; }
        public int ConditionId { get; set; }
        public int Quantity { get; set; }
        public int DateIntervalId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
