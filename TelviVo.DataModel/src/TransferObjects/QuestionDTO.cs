/*
 * Flattens a Question entity into a self-contained question record. Scalar settings, permission
 * flags and audit stamps are copied one by one, and each rating answer value and score of the
 * entity is converted through its own DTO constructor. Both constructors always create the two
 * child lists, so callers can add to them without a null check. The lists are new objects, so
 * adding to or removing from them leaves the entity's collections untouched.
 */
using TelviVo.DataModel.Entities;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class QuestionDTO {
        #region Constructors
        /// <summary>
        /// Starts both child lists empty, so a question built by hand never exposes null
        /// collections.
        /// </summary>
        public QuestionDTO() {
            this.QuestionRatingAnswerValues = new List<QuestionRatingAnswerValueDTO>();
            this.Scores = new List<ScoreDTO>();
        }
        /// <summary>
        /// Copies every mapped scalar first and then rebuilds the two child lists; a null source
        /// throws, and a null child collection on the entity makes its foreach throw.
        /// </summary>
        public QuestionDTO(Question source) {
            this.QuestionId = source.QuestionId;
            this.MasterQuestionId = source.MasterQuestionId;
            this.QuestionDisplayTypeId = source.QuestionDisplayTypeId;
            this.QuestionTypeId = source.QuestionTypeId;
            this.QuestionGroupId = source.QuestionGroupId;
            this.SubSurveyId = source.SubSurveyId;
            this.ValueListId = source.ValueListId;
            this.DefaultValueListValueId = source.DefaultValueListValueId;
            this.Name = source.Name;
            this.Description = source.Description;
            this.HelpText = source.HelpText;
            this.Prefix = source.Prefix;
            this.Suffix = source.Suffix;
            this.MaximumLength = source.MaximumLength;
            this.DefaultAnswer = source.DefaultAnswer;
            this.ExternalLink = source.ExternalLink;
            this.DecimalPlace = source.DecimalPlace;
            this.Version = source.Version;
            this.Read = source.Read;
            this.Update = source.Update;
            this.Delete = source.Delete;
            this.IsRecordPermission = source.IsRecordPermission;
            this.IsRequired = source.IsRequired;
            this.QuestionGroupOrder = source.QuestionGroupOrder;
            this.IsVisible = source.IsVisible;
            this.IsOptionalDisplay = source.IsOptionalDisplay;
            this.MaxValue = source.MaxValue;
            this.MinValue = source.MinValue;
            this.Created = source.Created;
            this.Modified = source.Modified;
            this.CreatedByUserId = source.CreatedByUserId;
            this.LastModifiedByUserId = source.LastModifiedByUserId;
            this.Is24Hour = source.Is24Hour;
            this.IsCommaFormatted = source.IsCommaFormatted;
            // Fresh lists are created here instead of taking the entity's, so the loops below
            // decide their content: one DTO per entity item, in the entity's enumeration order.
            // For example, an entity with three rating values and no scores gives a three-item
            // list and an empty one.
            this.QuestionRatingAnswerValues = new List<QuestionRatingAnswerValueDTO>();
            this.Scores = new List<ScoreDTO>();
            foreach (QuestionRatingAnswerValue q in source.QuestionRatingAnswerValues) {
                this.QuestionRatingAnswerValues.Add(new QuestionRatingAnswerValueDTO(q));
            }
            foreach (Score q in source.Scores) {
                this.Scores.Add(new ScoreDTO(q));
            }
        }
        #endregion

        public int QuestionId { get; set; }
        public int? MasterQuestionId { get; set; }
        public int QuestionDisplayTypeId { get; set; }
        public int QuestionTypeId { get; set; }
        public int? QuestionGroupId { get; set; }
        public int? SubSurveyId { get; set; }
        public int? ValueListId { get; set; }
        public int? DefaultValueListValueId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string HelpText { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public int? MaximumLength { get; set; }
        public string DefaultAnswer { get; set; }
        public string ExternalLink { get; set; }
        public int? DecimalPlace { get; set; }
        public int? Version { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public bool IsRecordPermission { get; set; }
        public bool IsRequired { get; set; }
        public int? QuestionGroupOrder { get; set; }
        public bool IsVisible { get; set; }
        public bool IsOptionalDisplay { get; set; }
        /// <summary>
        /// MaxValue and MinValue are kept as strings and copied verbatim, with no parsing.
        /// </summary>
        public string MaxValue { get; set; }
        public string MinValue { get; set; }
        /// <summary>
        /// The entity constructor does not fill this, so it stays false unless the caller sets it.
        /// </summary>
        public bool IsConditionCalculation { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public bool Is24Hour { get; set; }
        public bool IsCommaFormatted { get; set; }
        /// <summary>
        /// Typed as IList so a caller can assign any list, but both constructors put a List here.
        /// </summary>
        public IList<QuestionRatingAnswerValueDTO> QuestionRatingAnswerValues { get; set; }
        public IList<ScoreDTO> Scores { get; set; }

    }
}
