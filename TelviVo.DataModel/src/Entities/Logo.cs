/*
 * Represents a logo tied to a Document through DocumentId and holding three ExportSetting
 * collections, all started empty by the constructor. Guid fills LogoGuid on first read when it is
 * empty, and Id returns LogoId. Equality goes through Compare.IsEqual, and the hash uses only
 * DocumentId and SyntheticKey.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
	public class Logo : IEntity, IMetaGuid
	{
		public Logo()
		{
			// The three sets are separate instances, so adding to one does not add to the others.
			this.ExportSettings = new HashSet<ExportSetting>();
			this.ExportSettings1 = new HashSet<ExportSetting>();
			this.ExportSettings2 = new HashSet<ExportSetting>();
		}

		public int LogoId { get; set; }
		public int DocumentId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
		public Guid LogoGuid { get; set; }
        public virtual ICollection<ExportSetting> ExportSettings { get; set; }
        public virtual ICollection<ExportSetting> ExportSettings1 { get; set; }
        public virtual ICollection<ExportSetting> ExportSettings2 { get; set; }
        public virtual Document Document { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				if (this.LogoGuid == Guid.Empty)
					return this.LogoGuid = Guid.NewGuid();

				return this.LogoGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.LogoGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return LogoId;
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
				// For DocumentId 7 the steps give 7, then 7*9967 = 69769 XORed with SyntheticKey's
				// hash. Two logos for the same document with the same SyntheticKey therefore hash
				// alike.
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (DocumentId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		public class LogoAnnotations
		{
			public int LogoId { get; set; }
			public int DocumentId { get; set; }
		}
		#endregion
	}
}
