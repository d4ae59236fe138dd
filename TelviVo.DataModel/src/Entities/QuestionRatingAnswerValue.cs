/*
 * Records whether one value-list entry is displayed for a question, with both foreign keys
 * optional. Guid generates the identifier on first read if none is set. Equality goes to
 * Compare.IsEqual, and the hash rests on QuestionId, ValueListValueId, IsDisplayed and
 * SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class QuestionRatingAnswerValue : IEntity, IMetaGuid
    {
        public class QuestionRatingAnswerValueAnnotations
        {
            public int QuestionRatingAnswerValueId { get; set; }
            public bool IsDisplayed { get; set; }
        }

        public int QuestionRatingAnswerValueId { get; set; }
        public int? QuestionId { get; set; }
        public bool IsDisplayed { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public int? ValueListValueId { get; set; }

        public Guid QuestionRatingAnswerValueGuid { get; set; }

        // Navigation properties
        public virtual Question Question { get; set; }
        public virtual ValueListValue ValueListValue { get; set; }

        public int Id
        {
           get { return this.QuestionRatingAnswerValueId; }
        }

        public Guid Guid
        {
            // Generates and keeps a Guid on the first read that finds
            // QuestionRatingAnswerValueGuid empty; SetGuid replaces it afterwards.
            get { return (this.QuestionRatingAnswerValueGuid == Guid.Empty) ? (this.QuestionRatingAnswerValueGuid = Guid.NewGuid()) : this.QuestionRatingAnswerValueGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.QuestionRatingAnswerValueGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public bool HasChildChanged { get; set; }

        /// <summary>
        /// Worked case: a null QuestionId gives 0, ValueListValueId 4 gives (0 * 9967) ^ 4 = 4, and
        /// IsDisplayed true gives (4 * 9967) ^ 1 = 39868 ^ 1 = 39869, before SyntheticKey is mixed
        /// in. QuestionRatingAnswerValueId and the audit fields play no part.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.QuestionId.GetHashCode();
                hash = (hash * 9967) ^ this.ValueListValueId.GetHashCode();
                hash = (hash * 9967) ^ this.IsDisplayed.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}
