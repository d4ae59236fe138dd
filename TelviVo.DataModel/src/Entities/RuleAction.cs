/*
 * Joins one rule to one action by id, with audit fields and an identifier generated on first read
 * of Guid. Its hash covers RuleId, ActionId and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class RuleAction : IEntity, IMetaGuid
    {
        public class RuleActionAnnotations
        {
            public int RuleActionId { get; set; }
            public int RuleId { get; set; }
            public int ActionId { get; set; }
        }

        public Guid Guid
        {
            // A Guid.Empty RuleActionGuid is replaced by a new Guid on first read; SetGuid
            // overwrites it at any time.
            get { return (this.RuleActionGuid == Guid.Empty) ? (this.RuleActionGuid = Guid.NewGuid()) : this.RuleActionGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.RuleActionGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int RuleActionId { get; set; }
        public int RuleId { get; set; }
        public int ActionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public Guid RuleActionGuid { get; set; }

        // Navigation properties
        public virtual Rule Rule { get; set; }
        public virtual Action Action { get; set; }

        public Int32 Id
        {
            get { return this.RuleActionId; }
        }

        public bool HasChildChanged { get; set;}

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Example: RuleId 10 and ActionId 20 give 10, then (10 * 9967) ^ 20 = 99670 ^ 20 = 99650,
        /// before SyntheticKey is mixed in.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.RuleId.GetHashCode();
                hash = (hash * 9967) ^ this.ActionId.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}
