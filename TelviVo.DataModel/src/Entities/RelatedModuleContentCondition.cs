/*
 * Attaches a condition to a ModuleModule link by id, with audit fields and an identifier held in
 * RelatedModuleGuid. It has no annotations class. Equality goes to Compare.IsEqual, and the hash
 * uses only ModuleModuleId, ConditionId and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class RelatedModuleContentCondition : IEntity, IMetaGuid
    {
        public Guid Guid
        {
            // RelatedModuleGuid is filled with a new Guid on the first read that finds it empty,
            // and later reads return that stored value.
            get { return (this.RelatedModuleGuid == Guid.Empty) ? (this.RelatedModuleGuid = Guid.NewGuid()) : this.RelatedModuleGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.RelatedModuleGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int RelatedModuleContentConditionId { get; set; }
        public int ModuleModuleId { get; set; }
        public int ConditionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public Guid RelatedModuleGuid { get; set; }

        // Navigation properties
        public virtual ModuleModule ModuleModule { get; set; }
        public virtual Condition Condition { get; set; }

        public Int32 Id
        {
            get { return this.RelatedModuleContentConditionId; }
        }

       public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public bool HasChildChanged { get; set;}

        /// <summary>
        /// RelatedModuleContentConditionId is left out, so a saved row and an unsaved copy with the
        /// same module link, condition and SyntheticKey hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.ModuleModuleId.GetHashCode();
                hash = (hash * 9967) ^ this.ConditionId.GetHashCode();
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}
