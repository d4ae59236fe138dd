/*
 * Links one question to one condition by their ids, with audit fields and an identifier held in
 * QuestionConditionGuid. Guid creates and stores that identifier on first read when it is empty,
 * SetGuid replaces it, and the hash covers only QuestionId, ConditionId and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class QuestionCondition : IEntity, IMetaGuid
    {
        public class QuestionConditionAnnotations
        {
            public int QuestionConditionId { get; set; }
            public int QuestionId { get; set; }
            public int ConditionId { get; set; }
        }

        public Guid Guid
        {
            // While the backing value is Guid.Empty, the first read stores a new Guid, so every
            // read after that returns the same value.
            get { return (this.QuestionConditionGuid == Guid.Empty) ? (this.QuestionConditionGuid = Guid.NewGuid()) : this.QuestionConditionGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.QuestionConditionGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int QuestionConditionId { get; set; }
        public int QuestionId { get; set; }
        public int ConditionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public Guid QuestionConditionGuid { get; set; }

        // Navigation properties
        public virtual Question Question { get; set; }
        public virtual Condition Condition { get; set; }

        public Int32 Id
        {
            get { return this.QuestionConditionId; }
        }

        public bool HasChildChanged { get; set;}

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Worked case: QuestionId 3 and ConditionId 5 give 3, then (3 * 9967) ^ 5 = 29901 ^ 5 =
        /// 29896, then 29896 * 9967 XOR the SyntheticKey hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.QuestionId.GetHashCode();
                hash = (hash * 9967) ^ this.ConditionId.GetHashCode();
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}
