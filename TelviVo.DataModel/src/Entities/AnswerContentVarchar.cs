/*
 * Stores a varchar answer for one AnswerContent behind IContent.
 */
namespace TelviVo.DataModel.Entities
{
    public class AnswerContentVarchar : IContent {

        public int AnswerContentVarcharId { get; set; }
        public int AnswerContentId { get; set; }
        public string Value { get; set; }

        public virtual AnswerContent AnswerContent { get; set; }

        #region IContent Members

        public int Id
        {
            get { return AnswerContentVarcharId; }
        }

        public int ContentId
        {
            get { return AnswerContentId; }
            set { AnswerContentId = value; }
        }

        public object value { get { return Value; } }
        
        /// <summary>
        /// Compares by string contents, so two separately built equal strings match. Passing a
        /// boxed number instead of a string throws InvalidCastException.
        /// </summary>
        public bool ValueEquals(object entity) { return Value == (string)entity; }

        #endregion
    }
}
