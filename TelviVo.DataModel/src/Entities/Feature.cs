/*
 * Holds a named feature with audit fields and a Guid that is created on first use. Reading Guid
 * fills FeatureGuid when it is empty, SetGuid overwrites it, and Id returns FeatureId. Equality is
 * decided by Compare.IsEqual, while the hash mixes Name, Description and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
	public class Feature : IEntity, IMetaGuid
	{
		public int FeatureId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
		public Guid FeatureGuid { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				// Reading Guid changes state: an empty FeatureGuid gets a new value that later
				// reads return, and after SetGuid(Guid.Empty) the next read generates another one.
				if (this.FeatureGuid == Guid.Empty)
					return this.FeatureGuid = Guid.NewGuid();

				return this.FeatureGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.FeatureGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return FeatureId;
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
			// Each step multiplies by 9967, letting overflow wrap, then XORs in one field's hash.
			// With Name and Description both null the first steps stay 0, so the result is just
			// SyntheticKey's hash.
			unchecked
			{
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (Name == null ? 0 : Name.GetHashCode());
				hashCode = (hashCode * 9967) ^ (Description == null ? 0 : Description.GetHashCode());
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		public class FeatureAnnotations
		{
			public int FeatureId { get; set; }
			public string Name { get; set; }
		}
		#endregion
	}
}
