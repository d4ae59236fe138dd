/*
 * Copies a global setting entity, a named string value in a category with an optional order, into
 * a transfer object, including its HasChildChanged flag and audit fields.
 */
using System;
using TelviVo.DataModel.Entities;
namespace TelviVo.DataModel.TransferObjects
{
	public class GlobalSettingDTO
	{
		public GlobalSettingDTO() { }

		/// <summary>
		/// Copies all eleven properties from the entity, which must not be null.
		/// </summary>
		public GlobalSettingDTO(GlobalSetting setting)
		{
			this.GlobalSettingId = setting.GlobalSettingId;
			this.GlobalSettingCategoryId = setting.GlobalSettingCategoryId;
			this.GlobalSettingGuid = setting.GlobalSettingGuid;
			this.Name = setting.Name;
			this.Value = setting.Value;
			this.OrderBy = setting.OrderBy;
			this.Created = setting.Created;
			this.Modified = setting.Modified;
			this.CreatedByUserId = setting.CreatedByUserId;
			this.LastModifiedByUserId = setting.LastModifiedByUserId;
			// Copied straight from the entity with no further logic.
			this.HasChildChanged = setting.HasChildChanged;
		}

		public int GlobalSettingId { get; set; }
		public int GlobalSettingCategoryId { get; set; }
		public Guid GlobalSettingGuid { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// The value is held as a string whatever type the setting represents.
		/// </summary>
		public string Value { get; set; }
		/// <summary>
		/// Null when no order is set.
		/// </summary>
		public int? OrderBy { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		/// <summary>
		/// Unlike most DTOs here, the creator and last modifier ids are nullable.
		/// </summary>
		public int? CreatedByUserId { get; set; }
		public int? LastModifiedByUserId { get; set; }
		public bool HasChildChanged { get; set; }
	}
}
