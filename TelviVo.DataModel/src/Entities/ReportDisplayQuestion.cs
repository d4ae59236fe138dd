/*
 * Places one question in one report at the position given by OrderBy, with a flag for additional
 * questions, audit fields and an identifier created on first read of Guid. Its annotations class
 * is empty. The hash covers ReportId, QuestionId, OrderBy and SyntheticKey but not
 * IncludeAdditionalQuestions.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class ReportDisplayQuestion : IEntity, IMetaGuid
    {
        public class ReportDisplayQuestionAnnotations
        {
        }

        public Guid Guid
        {
            // A Guid.Empty ReportDisplayQuestionGuid is replaced by a new Guid on first read and
            // kept from then on.
            get { return (this.ReportDisplayQuestionGuid == Guid.Empty) ? (this.ReportDisplayQuestionGuid = Guid.NewGuid()) : this.ReportDisplayQuestionGuid; }
        }

        public void SetGuid(Guid guid)
        {
            this.ReportDisplayQuestionGuid = guid;
        }

        public Guid SyntheticKey { get; set; }

        public int ReportDisplayQuestionId { get; set; }
        public Guid ReportDisplayQuestionGuid { get; set; }
        public int ReportId { get; set; }
        public int QuestionId { get; set; }
        public int OrderBy { get; set; }
        public Boolean IncludeAdditionalQuestions { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        // Navigation properties
        public virtual Question Question { get; set; }

        public virtual Report Report { get; set; }

        public Int32 Id
        {
            get { return this.ReportDisplayQuestionId; }
        }

        public bool HasChildChanged { get; set;}

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        /// <summary>
        /// Because OrderBy is hashed, reordering an entry changes its hash. An entry held in a
        /// HashSet, such as those the Report and Question constructors create, should be removed
        /// before it is reordered and added back afterwards.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 0;
                hash = (hash * 9967) ^ this.ReportId.GetHashCode();
                hash = (hash * 9967) ^ this.QuestionId.GetHashCode();
                hash = (hash * 9967) ^ this.OrderBy.GetHashCode();

                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
                return hash;
            }
        }
    }
}
