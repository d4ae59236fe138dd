/*
 * Holds the create, read, update and delete flags that one user group has on one document.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
	public class DocumentPermissionDTO
	{
		public int DocumentPermissionId { get; set; }
		public Guid DocumentPermissionGuid { get; set; }
		/// <summary>
		/// The document is referenced by its Guid rather than its numeric id.
		/// </summary>
		public Guid DocumentGuid { get; set; }
		public int UserGroupId { get; set; }
		/// <summary>
		/// Each of the four flags is set on its own, so any mix of rights can be given.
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
