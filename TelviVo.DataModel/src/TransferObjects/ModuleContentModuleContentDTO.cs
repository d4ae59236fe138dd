/*
 * Links two module contents by their ids and flags whether the link is primary. Its constructor
 * fills both navigation properties with empty ModuleContentDTO objects, so they start non-null but
 * hold only default values until replaced.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
	public class ModuleContentModuleContentDTO
	{
		public ModuleContentModuleContentDTO()
		{
			ParentModuleContent = new ModuleContentDTO();
			ChildModuleContent = new ModuleContentDTO();
		}

		public int ModuleContentModuleContentId { get; set; }
		public int ModuleModuleId { get; set; }
		public int LeftModuleContentId { get; set; }
		public int RightModuleContentId { get; set; }
		public bool IsPrimary { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }

		public virtual ModuleContentDTO ParentModuleContent { get; set; }
		public virtual ModuleContentDTO ChildModuleContent { get; set; }
	}
}
