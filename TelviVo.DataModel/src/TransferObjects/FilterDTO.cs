/*
 * Copies a filter entity and its tree into transfer objects: its conditions (each copying its own
 * child collections), its child filters as FilterAltDTO, and its module-to-module links. The
 * default constructor gives all three collections empty instances. The entity constructor chains
 * to it and, when given null, returns at once with empty collections and default field values.
 * Otherwise it copies the scalar fields and projects each child collection, which must be non-null
 * for Select to work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
	/// <summary>
	/// Cuts the entity tree of a filter down to transfer objects.
	/// </summary>
	public class FilterDTO : IFilter
	{
		public FilterDTO()
		{
			Conditions = new HashSet<ConditionDTO>();
			Filters = new List<FilterAltDTO>();
			FilterModuleModules = new List<FilterModuleModuleDTO>();
		}

		/// <summary>
		/// The three collections are set again even though this() has already created them, so they
		/// are empty before the null check either way.
		/// </summary>
		public FilterDTO(Filter f) : this()
		{
			Conditions = new HashSet<ConditionDTO>();
			Filters = new List<FilterAltDTO>();
			FilterModuleModules = new List<FilterModuleModuleDTO>();

			// A null filter gives a DTO with FilterId 0, default Guid and empty collections
			// instead of an exception.
			if(f == null)
				return;

			this.FilterId = f.FilterId;
			this.ModuleId = f.ModuleId;
			this.ParentFilterId = f.ParentFilterId;
			this.LogicalOperatorId = f.LogicalOperatorId;
			this.FilterTypeId = f.FilterTypeId;
			this.SurveyId = f.SurveyId;
			this.OrderBy = f.OrderBy;
			this.IsDeleted = f.IsDeleted;
			this.Created = f.Created;
			this.Modified = f.Modified;
			this.CreatedByUserId = f.CreatedByUserId;
			this.LastModifiedByUserId = f.LastModifiedByUserId;
			this.FilterGuid = f.FilterGuid;
			// Conditions become a List here, while the default constructor uses a HashSet.
			this.Conditions = f.Conditions.Select(t => new ConditionDTO(t)).ToList();
			// Child filters are converted with FilterAltDTO, not FilterDTO.
			Filters = f.Filters.Select(t => new FilterAltDTO(t)).ToList();
			FilterModuleModules = f.FilterModuleModules.Select(fmm => new FilterModuleModuleDTO(fmm)).ToList();
		}

		public int FilterId { get; set; }
		public int? ModuleId { get; set; }
		/// <summary>
		/// Null for a top-level filter.
		/// </summary>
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
		/// <summary>
		/// alt child filters (ands/ors)...
		/// </summary>
		public ICollection<FilterAltDTO> Filters { get; set; }
		public List<FilterModuleModuleDTO> FilterModuleModules { get; set; }
	}
}
