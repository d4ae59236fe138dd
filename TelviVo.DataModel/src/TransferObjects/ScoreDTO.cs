/*
 * Copies one score of a question, with its audit stamps, out of the Score entity; QuestionDTO
 * builds one of these for each entity score.
 */
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects {
    public class ScoreDTO {

        #region Constructors
        public ScoreDTO() { }
        public ScoreDTO(Score source) {
            this.ScoreId = source.ScoreId;
            this.QuestionId = source.QuestionId;
            this.ValueListValueId = source.ValueListValueId;
            this.Value = source.Value;
            this.IsNotApplicable = source.IsNotApplicable;
            this.Created = source.Created;
            this.Modified = source.Modified;
            this.CreatedByUserId = source.CreatedByUserId;
            this.LastModifiedByUserId = source.LastModifiedByUserId;
        }
        #endregion

        public int ScoreId { get; set; }
        public int? QuestionId { get; set; }
        public int? ValueListValueId { get; set; }
        /// <summary>
        /// Value is nullable and IsNotApplicable is a separate flag, so a score can hold a number
        /// or no number, either one with or without the flag; the constructor copies both
        /// unchanged.
        /// </summary>
        public int? Value { get; set; }
        public bool IsNotApplicable { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
