/*
 * Stores a text answer for one AnswerContent behind IContent.
 */
namespace TelviVo.DataModel.Entities
{
    public class AnswerContentText : IContent {

        public int AnswerContentTextId { get; set; }
        public int AnswerContentId { get; set; }
        public string Value { get; set; }

        public virtual AnswerContent AnswerContent { get; set; }

        #region IContent Members

        public int Id
        {
            get { return AnswerContentTextId; }
        }

        public int ContentId
        {
            get { return AnswerContentId; }
            set { AnswerContentId = value; }
        }

        public object value { get { return Value; } }

        /// <summary>
        /// String == compares contents ordinally, so null equals only null. A non-string argument
        /// throws InvalidCastException.
        /// </summary>
        public bool ValueEquals(object entity) { return Value == (string)entity; }

        #endregion
    }
}
