/*
 * Grants a user group create, read, update and delete flags on a feature, identified by FeatureId
 * and UserGroupId. It follows the same Guid, Id and hash pattern as the other entities. Guid fills
 * FeaturePermissionGuid on first read, Id returns FeaturePermissionId, and the hash folds in every
 * flag plus SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
	public class FeaturePermission : IEntity, IMetaGuid
	{
		public int FeaturePermissionId { get; set; }
		public int FeatureId { get; set; }
		public int UserGroupId { get; set; }
		public bool Create { get; set; }
		public bool Read { get; set; }
		public bool Update { get; set; }
		public bool Delete { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
		public Guid FeaturePermissionGuid { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				// An empty FeaturePermissionGuid is replaced on the first read, so two reads of a
				// fresh object return the same new value.
				if (this.FeaturePermissionGuid == Guid.Empty)
					return this.FeaturePermissionGuid = Guid.NewGuid();

				return this.FeaturePermissionGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.FeaturePermissionGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return FeaturePermissionId;
			}
		}

		public bool HasChildChanged { get; set; }
		#endregion
		#region Equals And Hashcode
		/// <summary>
		/// Use simple compare for Equals function
		/// </summary>
		public override bool Equals(object obj)
		{
			return Compare.IsEqual(this, obj);
		}

		/// <summary>
		/// Use unchecked overflow to create hasgcode
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				// For FeatureId 2 and UserGroupId 3 the first steps give 2, then 2*9967 = 19934,
				// and 19934 XOR 3 = 19933. Each bool then adds 1 for true or 0 for false.
				// FeaturePermissionId and the audit fields are left out of the hash, so they can
				// change without altering it.
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (FeatureId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (UserGroupId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (Create).GetHashCode();
				hashCode = (hashCode * 9967) ^ (Read).GetHashCode();
				hashCode = (hashCode * 9967) ^ (Update).GetHashCode();
				hashCode = (hashCode * 9967) ^ (Delete).GetHashCode();
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		public class FeaturePermissionAnnotations
		{
			public int FeaturePermissionId { get; set; }
			public int FeatureId { get; set; }
			public int UserGroupId { get; set; }
			public bool Create { get; set; }
			public bool Read { get; set; }
			public bool Update { get; set; }
			public bool Delete { get; set; }
		}
		#endregion
		public virtual UserGroup UserGroup { get; set; }
		public virtual UserGroup UserGroup1 { get; set; }
		public virtual UserGroup UserGroup2 { get; set; }
	}
}
