/*
 * Describes one field shown by a report: which module attribute it shows, where it sits in the
 * display order and group, and the optional aggregate, filter property and sort settings that
 * apply to it.
 */
using System;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Enum;

namespace TelviVo.DataModel.TransferObjects
{
	public class DisplayFieldDTO
	{
		public int DisplayFieldId { get; set; }
		public Guid DisplayFieldGuid { get; set; }
		public int ReportId { get; set; }
		public int ModuleAttributeId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }

		//Aggregate only...
		public int? AggregateFunctionId { get; set; }
		//Filter only...
		public int? GenericFilterConditionPropertyTypeId { get; set; }

		/// <summary>
		/// Position of the field among the report's display fields.
		/// </summary>
		public int DisplayOrder { get; set; }
		/// <summary>
		/// Null when the field belongs to no display group.
		/// </summary>
		public int? ReportDisplayGroupId { get; set; }

		//filter specific
		public int? SortOrder { get; set; }

		/// <summary>
		/// Null when no sort direction is set.
		/// </summary>
		public bool? SortDescending { get; set; }

		/// <summary>
		/// Has no entity constructor, so callers fill the properties themselves.
		/// </summary>
		public DisplayFieldDTO() {}
	}
}
