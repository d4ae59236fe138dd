/*
 * Assigns a score, which may be empty or marked not applicable, to a question and a value-list
 * value. Guid creates ScoreGuid on first read when it is empty. The hash combines QuestionId,
 * ValueListValueId, Value, IsNotApplicable and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class Score : IEntity, IMetaGuid
    {
        public class ScoreAnnotations
        {
        }

        public Guid Guid
        {
            // The first read while ScoreGuid is Guid.Empty stores a new Guid, and later reads
            // return it.
            get { return (this.ScoreGuid == Guid.Empty) ? (this.ScoreGuid = Guid.NewGuid()) : this.ScoreGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.ScoreGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int ScoreId { get; set; }
        public int QuestionId { get; set; }
        public int? Value { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public bool IsNotApplicable { get; set; }
        /// <summary>
        /// Required here, unlike the nullable ValueListValueId on QuestionRatingAnswerValue.
        /// </summary>
        public int ValueListValueId { get; set; }

        public Guid ScoreGuid { get; set; }

        // Navigation properties
        public virtual Question Question { get; set; }
        public virtual ValueListValue ValueListValue { get; set; }

        public int Id
        {
            get { return this.ScoreId; }
        }

        public bool HasChildChanged { get; set;}

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.QuestionId.GetHashCode();
                hash = (hash * 9967) ^ this.ValueListValueId.GetHashCode();
                // A null Value hashes to 0, the same as a score of 0, so the hash does not tell
                // those two cases apart.
                hash = (hash * 9967) ^ this.Value.GetHashCode();
                hash = (hash * 9967) ^ this.IsNotApplicable.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}
