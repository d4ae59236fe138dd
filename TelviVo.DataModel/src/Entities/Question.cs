/*
 * Holds a question's stored fields, the current user's permission flags and links to its related
 * entities. The constructor starts every navigation collection as an empty HashSet. Guid creates
 * and keeps an identifier on first read when none is set, and SetGuid lets a caller impose an
 * existing one. Equals is handed to Compare.IsEqual. GetHashCode folds a fixed set of content
 * fields plus SyntheticKey into one number and leaves out the row key, audit fields, permission
 * flags and navigation properties.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class Question : IEntity, IMetaGuid
    {
        /// <summary>
        /// Repeats a subset of the question's properties with the same names and types; it is a
        /// separate type and holds no reference to a Question instance.
        /// </summary>
        public class QuestionAnnotations
        {
            public string Name { get; set; }
            public bool IsRequired { get; set; }
            public bool IsVisible { get; set; }
            public bool IsOptionalDisplay { get; set; }
            public int QuestionDisplayTypeId { get; set; }
            public int QuestionTypeId { get; set; }
            public int QuestionId { get; set; }
            public bool IsDeleted { get; set; }
        }

        /// <summary>
        /// Each collection starts empty, so related items can be added to a new question without a
        /// null check; single references such as QuestionGroup, Survey and ValueList stay null
        /// until set.
        /// </summary>
        public Question()
        {
            ActionQuestions = new HashSet<ActionQuestion>();
            AnswerContents = new HashSet<AnswerContent>();
            AnswerContents1 = new HashSet<AnswerContent>();
            MasterQuestion = new HashSet<Question>();
            QuestionConditions = new HashSet<QuestionCondition>();
            QuestionRatingAnswerValues = new HashSet<QuestionRatingAnswerValue>();
            Scores = new HashSet<Score>();
            ExportSettings = new HashSet<ExportSetting>();
            ReportDisplayQuestions = new HashSet<ReportDisplayQuestion>();
        }

        public int QuestionId { get; set; }
        public int? MasterQuestionId { get; set; }
        public int QuestionDisplayTypeId { get; set; }
        public int QuestionTypeId { get; set; }
        public int? QuestionGroupId { get; set; }
        public int? SubSurveyId { get; set; }
        public string Name { get; set; }
        
        /// <summary>
        /// User Has Read Permission.
        /// </summary>
        public Boolean Read { get; set; }

        /// <summary>
        /// User Has Update Permission.
        /// </summary>
        public Boolean Update { get; set; }

        /// <summary>
        /// User Has Delete Permission.
        /// </summary>
        public Boolean Delete { get; set; }

        /// <summary>
        /// True if User has any permissions and should be able to access this record.
        /// </summary>
        public Boolean IsRecordPermission { get; set; }

        public string Description { get; set; }
        public string HelpText { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public int? MaximumLength { get; set; }
        public string DefaultAnswer { get; set; }
        public string ExternalLink { get; set; }
        public int? DecimalPlace { get; set; }
        public int? Version { get; set; }
        public bool IsRequired { get; set; }
        public int? QuestionGroupOrder { get; set; }
        public bool IsVisible { get; set; }
        public bool IsOptionalDisplay { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Boolean IsCommaFormatted { get; set; }
        public Boolean IsDeleted { get; set; }
        public Boolean Is24Hour { get; set; }

        public int? ValueListId { get; set; }

        public int? DefaultValueListValueId { get; set; }

        /// <summary>
        /// Backing value for Guid; Guid.Empty here means no identifier has been assigned yet.
        /// </summary>
        public Guid QuestionGuid { get; set; }

        /// <summary>
        /// Read-only alias of QuestionId; the key itself can only be changed through QuestionId.
        /// </summary>
        public Int32 Id
        {
            get { return this.QuestionId; }
        }

        /// <summary>
        /// Reading this property can change state: when QuestionGuid is Guid.Empty it stores a
        /// fresh Guid.NewGuid() and returns it, so the first read fixes the identifier and later
        /// reads return the same value.
        /// </summary>
        public Guid Guid
        {
            get { return (this.QuestionGuid == Guid.Empty) ? (this.QuestionGuid = Guid.NewGuid()) : this.QuestionGuid; }
        }

        /// <summary>
        /// Overwrites the identifier unconditionally, so it must run before the first read of Guid
        /// if an existing identifier is to be kept; passing Guid.Empty makes the next read of Guid
        /// generate a new one.
        /// </summary>
        public void SetGuid(Guid guid)
        {
            this.QuestionGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
        public bool HasChildChanged { get; set; }

        /// <summary>
        /// Equality is decided entirely by Compare.IsEqual; a field added to GetHashCode must also
        /// be one that comparison takes into account, or two equal objects could hash differently.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Starts at 0 and, for each field in turn, multiplies the running value by 9967 and XORs
        /// in that field's hash; unchecked lets the multiplication wrap instead of throwing.
        /// Because the hash depends on settable fields, changing any of them while the question
        /// sits in a HashSet, such as one of these navigation collections, leaves it filed under
        /// the old hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                // Nullable ints hash to 0 when empty and to the int value otherwise; for example
                // MasterQuestionId = 7 gives (0 * 9967) ^ 7 = 7 at this first step.
                hash = (hash * 9967) ^ this.MasterQuestionId.GetHashCode();
                hash = (hash * 9967) ^ this.QuestionDisplayTypeId.GetHashCode();
                hash = (hash * 9967) ^ this.QuestionTypeId.GetHashCode();
                hash = (hash * 9967) ^ this.QuestionGroupId.GetHashCode();
                hash = (hash * 9967) ^ this.SubSurveyId.GetHashCode();
                hash = (hash * 9967) ^ this.ValueListId.GetHashCode();
                // The explicit HasValue test yields 0 for an empty value, the same result the
                // other nullable fields get from their own GetHashCode.
                hash = (hash * 9967) ^ ((!this.DefaultValueListValueId.HasValue) ? 0 : this.DefaultValueListValueId.GetHashCode());
                // String fields contribute 0 when null, so a missing value does not throw; an
                // empty string still contributes the string's own hash.
                hash = (hash * 9967) ^ ((this.Name == null) ? 0 : this.Name.GetHashCode());
                hash = (hash * 9967) ^ ((this.Description == null) ? 0 : this.Description.GetHashCode());
                hash = (hash * 9967) ^ ((this.HelpText == null) ? 0 : this.HelpText.GetHashCode());
                hash = (hash * 9967) ^ ((this.Prefix == null) ? 0 : this.Prefix.GetHashCode());
                hash = (hash * 9967) ^ ((this.Suffix == null) ? 0 : this.Suffix.GetHashCode());
                hash = (hash * 9967) ^ this.MaximumLength.GetHashCode();
                hash = (hash * 9967) ^ ((this.DefaultAnswer == null) ? 0 : this.DefaultAnswer.GetHashCode());
                hash = (hash * 9967) ^ ((this.ExternalLink == null) ? 0 : this.ExternalLink.GetHashCode());
                hash = (hash * 9967) ^ this.DecimalPlace.GetHashCode();
                hash = (hash * 9967) ^ this.Version.GetHashCode();
                // Bool fields contribute 1 for true and 0 for false.
                hash = (hash * 9967) ^ this.IsRequired.GetHashCode();
                hash = (hash * 9967) ^ this.QuestionGroupOrder.GetHashCode();
                hash = (hash * 9967) ^ this.IsVisible.GetHashCode();
                hash = (hash * 9967) ^ this.IsOptionalDisplay.GetHashCode();
                hash = (hash * 9967) ^ ((this.MinValue == null) ? 0 : this.MinValue.GetHashCode());
                hash = (hash * 9967) ^ ((this.MaxValue == null) ? 0 : this.MaxValue.GetHashCode());
                hash = (hash * 9967) ^ this.IsDeleted.GetHashCode();

                // Mixed in after every content field, so two questions with identical content but
                // different SyntheticKey values generally hash apart.
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }

        // Navigation properties
        public virtual ICollection<ActionQuestion> ActionQuestions { get; set; }
        public virtual ICollection<AnswerContent> AnswerContents { get; set; }
        public virtual ICollection<AnswerContent> AnswerContents1 { get; set; }
        public virtual ICollection<Question> MasterQuestion { get; set; }
        public virtual Question SubSurveyMasterQuestion { get; set; }
        public virtual QuestionGroup QuestionGroup { get; set; }
        public virtual ICollection<QuestionCondition> QuestionConditions { get; set; }
        public virtual ICollection<QuestionRatingAnswerValue> QuestionRatingAnswerValues { get; set; }
        public virtual ICollection<Score> Scores { get; set; }
        public virtual ICollection<ExportSetting> ExportSettings { get; set; }
        public virtual Survey Survey { get; set; }
        public virtual ValueListValue ValueListValue { get; set; }
        public virtual ICollection<ReportDisplayQuestion> ReportDisplayQuestions { get; set; }
        public virtual ValueList ValueList { get; set; }
    }
}
