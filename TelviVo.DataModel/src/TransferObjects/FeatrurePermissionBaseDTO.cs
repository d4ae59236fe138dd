/*
 * Holds the create, read, update and delete flags that one user group has on one feature, plus
 * audit fields.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
	public class FeatrurePermissionBaseDTO 
	{
		public int FeaturePermissionId { get; set; }
		public int FeatureId { get; set; }
		public int UserGroupId { get; set; }
		/// <summary>
		/// Each of the four flags is independent, so any mix of rights can be given.
		/// </summary>
		public bool Create { get; set; }
		public bool Read { get; set; }
		public bool Update { get; set; }
		public bool Delete { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }

	}
}
