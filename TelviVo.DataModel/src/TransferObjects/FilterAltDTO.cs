/*
 * Carries one filter row, with its conditions, child filters and module links, as a detached
 * object that implements IFilter. The entity constructor first runs the parameterless one, so
 * every collection is non-null even when the entity is null. It then copies the scalar fields and
 * rebuilds each navigation collection from DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class FilterAltDTO : IFilter
    {
        #region Construction

        public FilterAltDTO()
        {
            // Starts as a HashSet, but the entity constructor replaces it with a List, so callers
            // should rely only on ICollection behaviour.
            Conditions = new HashSet<ConditionDTO>();
            Filters = new List<FilterDTO>();
            FilterModuleModules = new List<FilterModuleModuleDTO>();
        }

        public FilterAltDTO(Filter f) : this()
        {
            // A null entity yields a default object with zero ids and the empty collections set up
            // by this().
            if (f == null) return;

            FilterId = f.FilterId;
            ModuleId = f.ModuleId;
            ParentFilterId = f.ParentFilterId;
            LogicalOperatorId = f.LogicalOperatorId;
            FilterTypeId = f.FilterTypeId;
            SurveyId = f.SurveyId;
            OrderBy = f.OrderBy;
            IsDeleted = f.IsDeleted;
            Created = f.Created;
            Modified = f.Modified;
            CreatedByUserId = f.CreatedByUserId;
            LastModifiedByUserId = f.LastModifiedByUserId;
            FilterGuid = f.FilterGuid;
            // Each mapped collection is a new list built by ToList, so adding to or removing from
            // it leaves the entity's collections unchanged.
            Conditions = f.Conditions.Select(t => new ConditionDTO(t)).ToList();
            FilterModuleModules = f.FilterModuleModules.Select(t => new FilterModuleModuleDTO(t)).ToList();
            // Child filters become FilterDTO, not FilterAltDTO.
            Filters = f.Filters.Select(t => new FilterDTO(t)).ToList();
        }

        #endregion

        #region States

        public int FilterId { get; set; }
        public int? ModuleId { get; set; }
        public int? ParentFilterId { get; set; }
        public int LogicalOperatorId { get; set; }
        public int FilterTypeId { get; set; }
        public int? SurveyId { get; set; }
        public int OrderBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid FilterGuid { get; set; }

        public ICollection<ConditionDTO> Conditions { get; set; }
        public ICollection<FilterDTO> Filters { get; set; }
        public List<FilterModuleModuleDTO> FilterModuleModules { get; set; }

        #endregion

    }
}
