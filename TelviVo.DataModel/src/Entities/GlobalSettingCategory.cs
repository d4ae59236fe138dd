/*
 * Groups GlobalSetting entries under a name and description, and the constructor starts
 * GlobalSettings as an empty HashSet. Guid fills GlobalSettingCategoryGuid on first read when it
 * is empty, and Id returns GlobalSettingCategoryId. Equality goes through Compare.IsEqual, and the
 * hash mixes Name, Description and SyntheticKey.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class GlobalSettingCategory : IEntity, IMetaGuid
    {
        public GlobalSettingCategory()
        {
            // This HashSet relies on GlobalSetting.GetHashCode, which includes Value. A setting's
            // hashed fields should therefore stay unchanged while it is in this set.
            this.GlobalSettings = new HashSet<GlobalSetting>();
        }

		public int GlobalSettingCategoryId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
		public Guid GlobalSettingCategoryGuid { get; set; }
        public virtual ICollection<GlobalSetting> GlobalSettings { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				if (this.GlobalSettingCategoryGuid == Guid.Empty)
					return this.GlobalSettingCategoryGuid = Guid.NewGuid();

				return this.GlobalSettingCategoryGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.GlobalSettingCategoryGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return GlobalSettingCategoryId;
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
				// Null strings count as 0, so a category with no Name and no Description hashes to
				// SyntheticKey's hash alone.
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (Name == null ? 0 : Name.GetHashCode());
				hashCode = (hashCode * 9967) ^ (Description == null ? 0 : Description.GetHashCode());
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		public class GlobalSettingCategoryAnnotations
		{
		}
		#endregion
    }
}
