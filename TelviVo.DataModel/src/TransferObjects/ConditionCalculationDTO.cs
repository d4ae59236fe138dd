/*
 * Transfer object for a condition calculation of a survey, with its score ranges and audit fields.
 * The constructor starts the ranges list empty, and MasterConditionCalculationId stays null unless
 * it is set.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ConditionCalculationDTO
    {
        public ConditionCalculationDTO()
        {
            ConditionCalculationRanges = new List<ConditionCalculationRangeDTO>();
        }

        public int ConditionCalculationId { get; set; }
        public int? MasterConditionCalculationId { get; set; }
        public int SurveyId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public List<ConditionCalculationRangeDTO> ConditionCalculationRanges { get; set; }

    }
}
