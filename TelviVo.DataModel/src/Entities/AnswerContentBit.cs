/*
 * Stores a boolean answer for one AnswerContent and exposes it through IContent as a boxed value
 * plus an equality check.
 */
namespace TelviVo.DataModel.Entities
{
    public class AnswerContentBit : IContent {

        public int AnswerContentBitId { get; set; }
        public int AnswerContentId { get; set; }
        public bool Value { get; set; }

        public virtual AnswerContent AnswerContent { get; set; }

        #region IContent Members

        public int Id
        {
            get { return AnswerContentBitId; }
        }

        public int ContentId
        {
            get { return AnswerContentId; }
            set { AnswerContentId = value; }
        }

        public object value { get { return Value; } }

        /// <summary>
        /// The argument must be a boxed bool. Null or any other type makes the unboxing cast throw.
        /// </summary>
        public bool ValueEquals(object entity) { return Value == (bool)entity; }

        #endregion
    }
}
