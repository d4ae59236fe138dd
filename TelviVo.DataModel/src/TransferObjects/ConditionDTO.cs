/*
 * Copies a filter condition entity and all of its child collections into transfer objects. The
 * default constructor gives every child collection an empty instance, so a new condition can be
 * filled in by adding items. The entity constructor copies the scalar fields and then projects
 * each child collection through that child's own DTO constructor. A FilterDTO built from a filter
 * entity reaches this constructor once for each of the filter's conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
	public class ConditionDTO
	{
		public ConditionDTO()
		{
			// Five collections start as HashSet and the date intervals as a List, matching the
			// declared property types below.
			GenericFilterConditions = new HashSet<GenericFilterConditionDTO>();
			ModuleAttributeConditions = new HashSet<ModuleAttributeConditionDTO>();
			QuestionConditions = new HashSet<QuestionConditionDTO>();
			RelatedModuleContentConditions = new HashSet<RelatedModuleContentConditionDTO>();
			ConditionValues = new HashSet<ConditionValueDTO>();
			ConditionValueDateIntervals = new List<ConditionValueDateIntervalDTO>();
		}

		/// <summary>
		/// Every navigation collection on the entity must be loaded and non-null, because LINQ
		/// Select throws ArgumentNullException on a null source.
		/// </summary>
		public ConditionDTO(Condition cd)
		{
			ConditionId = cd.ConditionId;
			FilterId = cd.FilterId;
			ConditionTypeId = cd.ConditionTypeId;
			OperatorId = cd.OperatorId;
			ConditionValueTypeId = cd.ConditionValueTypeId;
			ConditionGuid = cd.ConditionGuid;
			Created = cd.Created;
			Modified = cd.Modified;
			CreatedByUserId = cd.CreatedByUserId;
			LastModifiedByUserId = cd.LastModifiedByUserId;
			// The projected collections are materialized as Lists, so the runtime type differs
			// from the HashSets the default constructor uses.
			ModuleAttributeConditions =
				cd.ModuleAttributeConditions.Select(t => new ModuleAttributeConditionDTO(t)).ToList();
			GenericFilterConditions =
				cd.GenericFilterConditions.Select(t => new GenericFilterConditionDTO(t)).ToList();
			QuestionConditions =
				cd.QuestionConditions.Select(t => new QuestionConditionDTO(t)).ToList();
			RelatedModuleContentConditions =
				cd.RelatedModuleContentConditions.Select(t => new RelatedModuleContentConditionDTO(t))
					.ToList();
			ConditionValues = cd.ConditionValues.Select(t => new ConditionValueDTO(t)).ToList();
			// Date intervals are the only collection typed as List, so callers can index into it.
			ConditionValueDateIntervals = cd.ConditionValueDateIntervals.Select(t => new ConditionValueDateIntervalDTO(t)).ToList();
		}

		public int ConditionId { get; set; }
		public int FilterId { get; set; }
		public int ConditionTypeId { get; set; }
		public int OperatorId { get; set; }
		/// <summary>
		/// Nullable because a condition need not have a value type.
		/// </summary>
		public int? ConditionValueTypeId { get; set; }
		public Guid ConditionGuid { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }
		public ICollection<GenericFilterConditionDTO> GenericFilterConditions { get; set; }
		public ICollection<ModuleAttributeConditionDTO> ModuleAttributeConditions { get; set; }
		public ICollection<QuestionConditionDTO> QuestionConditions { get; set; }
		public ICollection<RelatedModuleContentConditionDTO> RelatedModuleContentConditions { get; set; }
		public ICollection<ConditionValueDTO> ConditionValues { get; set; }
		public List<ConditionValueDateIntervalDTO> ConditionValueDateIntervals { get; set; }
	}
}
