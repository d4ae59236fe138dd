/*
 * Stores one named string Value inside a GlobalSettingCategory, with an optional OrderBy and audit
 * fields. Guid creates and keeps a GlobalSettingGuid on first read when it is empty, and Id
 * returns GlobalSettingId. Equality goes through Compare.IsEqual, and the hash covers the category
 * id, Name, Value, OrderBy and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class GlobalSetting : IEntity, IMetaGuid
    {

		public int GlobalSettingId { get; set; }
		public int GlobalSettingCategoryId { get; set; }
		public Guid GlobalSettingGuid { get; set; }
		public string Name { get; set; }
		public string Value { get; set; }
		public Nullable<int> OrderBy { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
        public virtual GlobalSettingCategory GlobalSettingCategory { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				if (this.GlobalSettingGuid == Guid.Empty)
					return this.GlobalSettingGuid = Guid.NewGuid();

				return this.GlobalSettingGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.GlobalSettingGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return GlobalSettingId;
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
				// Value is part of the hash, so editing a setting that sits in the HashSet created
				// by GlobalSettingCategory's constructor leaves it filed under its old hash. For
				// category 5 and a null Name, the first steps give 5, then 5*9967 = 49835.
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (GlobalSettingCategoryId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (Name == null ? 0 : Name.GetHashCode());
				hashCode = (hashCode * 9967) ^ (Value == null ? 0 : Value.GetHashCode());
				hashCode = (hashCode * 9967) ^ (OrderBy).GetHashCode();
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		public class GlobalSettingAnnotations
		{
			public int GlobalSettingId { get; set; }
			public int GlobalSettingCategoryId { get; set; }
			public Guid GlobalSettingGuid { get; set; }
			public string Name { get; set; }
		}
		#endregion
    }
}
