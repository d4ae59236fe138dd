/*
 * Describes a module with a type, a status, an optional origin and category, active and primary
 * flags, and audit fields. The constructor starts fourteen collections as empty HashSets. They
 * cover filters, categories, contents, layouts, permissions, surveys, value lists, rules,
 * assessments, reports, attributes, business rules and module-to-module links in left and right
 * sets. Guid fills ModuleGuid on first read when it is empty, and Id returns ModuleId. Equality
 * goes through Compare.IsEqual, and unlike the other IEntity classes shown, the hash includes the
 * int key.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
	public class Module : IEntity, IMetaGuid
	{
		public Module()
		{
			// ModuleCategory and Origin are single references that are not set here, so they stay
			// null until assigned.
			this.Filters = new HashSet<Filter>();
			this.ModuleCategories = new HashSet<ModuleCategory>();
			this.ModuleContents = new HashSet<ModuleContent>();
			this.ModuleLayouts = new HashSet<ModuleLayout>();
			this.ModulePermissions = new HashSet<ModulePermission>();
			this.ModuleSurveys = new HashSet<ModuleSurvey>();
			this.ModuleValueLists = new HashSet<ModuleValueList>();
			this.Rules = new HashSet<Rule>();
			this.ModuleModuleAssessments = new HashSet<ModuleModuleAssessment>();
			// ModuleModulesLeft and ModuleModulesRight are two distinct sets of the same type, and
			// a ModuleModule added to one is not in the other.
			this.ModuleModulesLeft = new HashSet<ModuleModule>();
			this.ModuleModulesRight = new HashSet<ModuleModule>();
			this.Reports = new HashSet<Report>();
			this.ModuleAttributes = new HashSet<ModuleAttribute>();
            this.BusinessRules = new HashSet<BusinessRule>();
        }

		public int ModuleId { get; set; }
		public int ModuleTypeId { get; set; }
		public Nullable<int> OriginId { get; set; }
		public Nullable<int> ModuleCategoryId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int ModuleStatusTypeId { get; set; }
		public bool IsActive { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
		public bool IsPrimary { get; set; }
		public Guid ModuleGuid { get; set; }
		public virtual ICollection<Filter> Filters { get; set; }
		public virtual ModuleCategory ModuleCategory { get; set; }
		public virtual Origin Origin { get; set; }
		public virtual ICollection<ModuleCategory> ModuleCategories { get; set; }
		public virtual ICollection<ModuleContent> ModuleContents { get; set; }
		public virtual ICollection<ModuleLayout> ModuleLayouts { get; set; }
		public virtual ICollection<ModulePermission> ModulePermissions { get; set; }
		public virtual ICollection<ModuleSurvey> ModuleSurveys { get; set; }
		public virtual ICollection<ModuleValueList> ModuleValueLists { get; set; }
		public virtual ICollection<Rule> Rules { get; set; }
		public virtual ICollection<ModuleModuleAssessment> ModuleModuleAssessments { get; set; }
		public virtual ICollection<ModuleModule> ModuleModulesLeft { get; set; }
		public virtual ICollection<ModuleModule> ModuleModulesRight { get; set; }
		public virtual ICollection<Report> Reports { get; set; }
		public virtual ICollection<ModuleAttribute> ModuleAttributes { get; set; }
        public virtual ICollection<BusinessRule> BusinessRules { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				// A fresh Module creates a new ModuleGuid on its first read and returns the same
				// one afterwards. After SetGuid(Guid.Empty), the next read creates another.
				if (this.ModuleGuid == Guid.Empty)
					return this.ModuleGuid = Guid.NewGuid();

				return this.ModuleGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.ModuleGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return ModuleId;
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
				// ModuleId is hashed, so if ModuleId is set after the Module has been added to a
				// HashSet, the set keeps it under the old hash. With ModuleId 4 and
				// ModuleCategoryId null the steps give 4, then 4*9967 = 39868. ModuleTypeId,
				// OriginId and IsPrimary are left out of the hash.
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (ModuleId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (ModuleCategoryId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (Name == null ? 0 : Name.GetHashCode());
				hashCode = (hashCode * 9967) ^ (Description == null ? 0 : Description.GetHashCode());
				hashCode = (hashCode * 9967) ^ (ModuleStatusTypeId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (IsActive).GetHashCode();
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		/// <summary>
		/// Repeats five Module properties by name and type, with no logic.
		/// </summary>
		public class ModuleAnnotations
		{
			public int ModuleId { get; set; }
			public int ModuleTypeId { get; set; }
			public string Name { get; set; }
			public int ModuleStatusTypeId { get; set; }
			public bool IsActive { get; set; }
		}
		#endregion
	}
}
