/*
 * Represents a rule tied to a filter, optionally scoped to a module or a survey, that holds a
 * collection of RuleAction links. The constructor starts RuleActions empty and Guid creates
 * RuleGuid on first read when it is empty. The hash uses the type, filter, name, description,
 * IsActive and SyntheticKey.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class Rule : IEntity, IMetaGuid
    {
        public class RuleAnnotations
        {
            public int RuleId { get; set; }
            public int RuleTypeId { get; set; }
            public int FilterId { get; set; }
            public string Name { get; set; }
            public bool IsActive { get; set; }
        }

        /// <summary>
        /// Only RuleActions is initialised; Filter, Module and Survey stay null until set.
        /// </summary>
        public Rule()
        {
            RuleActions = new HashSet<RuleAction>();
        }

        public Guid Guid
        {
            // Generates and stores RuleGuid on first read when it is Guid.Empty; later reads
            // return the stored value.
            get { return (this.RuleGuid == Guid.Empty) ? (this.RuleGuid = Guid.NewGuid()) : this.RuleGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.RuleGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int RuleId { get; set; }
        public int RuleTypeId { get; set; }
        public int FilterId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public int? ModuleId { get; set; }
        public int? SurveyId { get; set; }

        public Guid RuleGuid { get; set; }

        // Navigation properties
        public virtual Filter Filter { get; set; }
        public virtual ICollection<RuleAction> RuleActions { get; set; }
        public virtual Module Module { get; set; }

        public virtual Survey Survey { get; set; }

        public Int32 Id
        {
            get { return this.RuleId; }
        }

        public bool HasChildChanged { get; set;}

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Toggling IsActive changes the hash, but ModuleId, SurveyId, RuleId and the audit fields
        /// do not. A null Name or Description counts as 0, so a rule can be hashed before those are
        /// filled in.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.RuleTypeId.GetHashCode();
                hash = (hash * 9967) ^ this.FilterId.GetHashCode();
                hash = (hash * 9967) ^ ((this.Name == null) ? 0 : this.Name.GetHashCode());
                hash = (hash * 9967) ^ ((this.Description == null) ? 0 : this.Description.GetHashCode());
                hash = (hash * 9967) ^ this.IsActive.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}
