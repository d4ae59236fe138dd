/*
 * Describes a filter with optional ModuleId, ParentFilterId and SurveyId, a logical operator, a
 * type, an OrderBy position and an IsDeleted flag. A Filter can hold other Filter objects, along
 * with rules, reports, conditions, module links and business rules, and the constructor starts all
 * six collections as empty HashSets. Guid is created on first read when FilterGuid is empty, and
 * Id returns FilterId. Equality goes through Compare.IsEqual, and the hash folds in the scalar
 * fields but not FilterId.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class Filter : IEntity, IMetaGuid
    {
        public Filter()
        {
            // Starting with empty sets lets callers add children without null checks. The sets
            // file each member under its own GetHashCode, so a member's hashed fields should not
            // change while it is inside a set.
            this.Filters = new HashSet<Filter>();
            this.Rules = new HashSet<Rule>();
            this.Reports = new HashSet<Report>();
            this.Conditions = new HashSet<Condition>();
            this.FilterModuleModules = new HashSet<FilterModuleModule>();
            this.BusinessRules = new HashSet<BusinessRule>();
        }

		public int FilterId { get; set; }
		public Nullable<int> ModuleId { get; set; }
		public Nullable<int> ParentFilterId { get; set; }
		public int LogicalOperatorId { get; set; }
		public int FilterTypeId { get; set; }
		public Nullable<int> SurveyId { get; set; }
		public int OrderBy { get; set; }
		public bool IsDeleted { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
		public Guid FilterGuid { get; set; }
        public virtual ICollection<Filter> Filters { get; set; }
        public virtual ICollection<Rule> Rules { get; set; }
        public virtual Module Module { get; set; }
        public virtual Survey Survey { get; set; }
        public virtual ICollection<Report> Reports { get; set; }
        public virtual ICollection<Condition> Conditions { get; set; }
        public virtual ICollection<FilterModuleModule> FilterModuleModules { get; set; }
        public virtual ICollection<BusinessRule> BusinessRules { get; set; }
		#region EntityGuid
		public Guid Guid
		{
			get
			{
				if (this.FilterGuid == Guid.Empty)
					return this.FilterGuid = Guid.NewGuid();

				return this.FilterGuid;
			}
		}

		public void SetGuid(Guid guid)
		{
			this.FilterGuid = guid;
		}

		public Guid SyntheticKey { get; set; }

		public int Id
		{
			get
			{
				return FilterId;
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
				// A null ModuleId, ParentFilterId or SurveyId hashes as 0, the same as the value
				// 0. With ModuleId null and ParentFilterId 3, the first two steps give 0 and then
				// 3. Changing IsDeleted or OrderBy changes the hash.
				var hashCode = (0 * 9967);
				hashCode = (hashCode * 9967) ^ (ModuleId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (ParentFilterId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (LogicalOperatorId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (FilterTypeId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (SurveyId).GetHashCode();
				hashCode = (hashCode * 9967) ^ (OrderBy).GetHashCode();
				hashCode = (hashCode * 9967) ^ (IsDeleted).GetHashCode();
				hashCode = (hashCode * 9967) ^ (SyntheticKey).GetHashCode();
				return (int)hashCode;
			} 
		}
		#endregion
		#region Annotations
		public class FilterAnnotations
		{
			public int FilterId { get; set; }
			public int FilterTypeId { get; set; }
		}
		#endregion
    }
}
