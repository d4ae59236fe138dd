/*
 * Ties a Condition, through ConditionId, to a GenericFilterConditionPropertyTypeId value. Guid is
 * generated on first read when GenericFilterConditionGuid is empty, and Id returns
 * GenericFilterConditionId. Equality is decided by Compare.IsEqual, and the hash mixes the two ids
 * with SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
	public class GenericFilterCondition : IEntity, IMetaGuid
	{
		public int GenericFilterConditionId { get; set; }
		public int ConditionId { get; set; }
		public int GenericFilterConditionPropertyTypeId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
		public Guid GenericFilterConditionGuid { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				if (this.GenericFilterConditionGuid == Guid.Empty)
					return this.GenericFilterConditionGuid = Guid.NewGuid();

				return this.GenericFilterConditionGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.GenericFilterConditionGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return GenericFilterConditionId;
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
				// With ConditionId 1 and GenericFilterConditionPropertyTypeId 2, the steps give 1,
				// then 9967 XOR 2 = 9965. That value is then multiplied by 9967 with wraparound
				// and XORed with SyntheticKey's hash.
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (ConditionId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (GenericFilterConditionPropertyTypeId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		/// <summary>
		/// Repeats three of the entity's properties by name and type and holds no logic of its own.
		/// </summary>
		public class GenericFilterConditionAnnotations
		{
			public int GenericFilterConditionId { get; set; }
			public int ConditionId { get; set; }
			public int GenericFilterConditionPropertyTypeId { get; set; }
		}
		#endregion
		public virtual Condition Condition { get; set; }
	}
}
