/*
 * Describes a link between a filter and a module-to-module relation, including whether the target
 * is the right module and its order among links at the same level. Besides a parameterless
 * constructor, it can be built from the entity or copied from another DTO; both copy the same nine
 * fields. Every field is a value type, so a copy shares no state with its source.
 */
using System;
using TelviVo.DataModel.Entities;
namespace TelviVo.DataModel.TransferObjects
{
	public class FilterModuleModuleDTO
	{
		public int FilterModuleModuleId { get; set; }
		public int FilterId { get; set; }
		public int ModuleModuleId { get; set; }
		/// <summary>
		/// If a tree link, denotes Parent/Child Module - True = Parent, False = Child
		/// </summary>
		public bool IsTargetRightModule { get; set; }
		/// <summary>
		/// Order to link multiple tree links at same level
		/// </summary>
		public int LinkOrder { get; set; }
		/// <summary>
		/// Audit fields are copied by both copying constructors along with the link fields.
		/// </summary>
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }

		public FilterModuleModuleDTO() { }

		/// <summary>
		/// Reads each field of the entity into this DTO; the entity must not be null.
		/// </summary>
		public FilterModuleModuleDTO(FilterModuleModule entity)
		{
			this.FilterModuleModuleId = entity.FilterModuleModuleId;
			this.FilterId = entity.FilterId;
			this.ModuleModuleId = entity.ModuleModuleId;
			this.IsTargetRightModule = entity.IsTargetRightModule;
			this.LinkOrder = entity.LinkOrder;
			this.Created = entity.Created;
			this.Modified = entity.Modified;
			this.CreatedByUserId = entity.CreatedByUserId;
			this.LastModifiedByUserId = entity.LastModifiedByUserId;
		}

		/// <summary>
		/// Gives a separate DTO with equal values, so changing the copy leaves the source
		/// unchanged.
		/// </summary>
		public FilterModuleModuleDTO(FilterModuleModuleDTO entity)
		{
			this.FilterModuleModuleId = entity.FilterModuleModuleId;
			this.FilterId = entity.FilterId;
			this.ModuleModuleId = entity.ModuleModuleId;
			this.IsTargetRightModule = entity.IsTargetRightModule;
			this.LinkOrder = entity.LinkOrder;
			this.Created = entity.Created;
			this.Modified = entity.Modified;
			this.CreatedByUserId = entity.CreatedByUserId;
			this.LastModifiedByUserId = entity.LastModifiedByUserId;
		}
	}
}
