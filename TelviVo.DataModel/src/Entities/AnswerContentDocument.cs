/*
 * Links a nullable document id to an AnswerContent behind IContent. The parent id is nullable too.
 */
namespace TelviVo.DataModel.Entities
{
    public class AnswerContentDocument : IContent {

        public int AnswerContentDocumentId { get; set; }
        public int? AnswerContentId { get; set; }
        public int? Value { get; set; }

        public virtual AnswerContent AnswerContent { get; set; }

        #region IContent Members

        public int Id
        {
            get { return AnswerContentDocumentId; }
        }

        public int ContentId
        {
            // A missing AnswerContentId reads as 0 through ContentId.
            get { return AnswerContentId.GetValueOrDefault(); }
            set { AnswerContentId = value; }
        }

        public object value { get { return Value; } }

        /// <summary>
        /// Casting to int? accepts both null and a boxed int, so ValueEquals(null) returns true
        /// when Value is null.
        /// </summary>
        public bool ValueEquals(object entity) { return Value == (int?)entity; }

        #endregion
    }
}
