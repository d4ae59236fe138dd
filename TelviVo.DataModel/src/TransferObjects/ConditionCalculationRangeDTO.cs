/*
 * One named score range of a condition calculation, linked by ConditionCalculationId. LowerScore
 * and UpperScore are nullable, so either bound can be left unset.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ConditionCalculationRangeDTO
    {
        public int ConditionCalculationRangeId { get; set; }
        public int ConditionCalculationId { get; set; }
        public string Name { get; set; }
        public int? LowerScore { get; set; }
        public int? UpperScore { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
