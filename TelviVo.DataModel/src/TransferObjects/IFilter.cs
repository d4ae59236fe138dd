/*
 * Contract for a saved filter: a nullable ParentFilterId lets filters nest under one another,
 * ModuleId and SurveyId are each nullable, LogicalOperatorId and FilterTypeId are plain ints, and
 * Conditions holds its conditions, alongside ordering, a deleted flag and audit stamps.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public interface IFilter
    {
        int FilterId { get; set; }
        int? ModuleId { get; set; }
        int? ParentFilterId { get; set; }
        int LogicalOperatorId { get; set; }
        int FilterTypeId { get; set; }
        int? SurveyId { get; set; }
        int OrderBy { get; set; }
        bool IsDeleted { get; set; }
        DateTimeOffset Created { get; set; }
        DateTimeOffset Modified { get; set; }
        int CreatedByUserId { get; set; }
        int LastModifiedByUserId { get; set; }
        ICollection<ConditionDTO> Conditions { get; set; }
    }
}
