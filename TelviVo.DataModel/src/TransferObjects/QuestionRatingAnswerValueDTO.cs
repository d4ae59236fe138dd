/*
 * Copies one rating answer value of a question, with its audit stamps, out of its entity;
 * QuestionDTO builds one of these for each entity item.
 */
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects {
    public class QuestionRatingAnswerValueDTO {
        #region Constructors
        /// <summary>
        /// Leaves every field at its default, so ids are 0 and both timestamps equal
        /// DateTimeOffset.MinValue.
        /// </summary>
        public QuestionRatingAnswerValueDTO() { }
        /// <summary>
        /// Plain field copy. QuestionId and ValueListValueId are nullable, so a null in the entity
        /// carries through unchanged, and a null source throws.
        /// </summary>
        public QuestionRatingAnswerValueDTO(QuestionRatingAnswerValue source) {
            this.QuestionRatingAnswerValueId = source.QuestionRatingAnswerValueId;
            this.QuestionId = source.QuestionId;
            this.ValueListValueId = source.ValueListValueId;
            this.IsDisplayed = source.IsDisplayed;
            this.Created = source.Created;
            this.Modified = source.Modified;
            this.CreatedByUserId = source.CreatedByUserId;
            this.LastModifiedByUserId = source.LastModifiedByUserId;
        }
        #endregion

        public int QuestionRatingAnswerValueId { get; set; }
        public int? QuestionId { get; set; }
        public int? ValueListValueId { get; set; }
        public bool IsDisplayed { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
