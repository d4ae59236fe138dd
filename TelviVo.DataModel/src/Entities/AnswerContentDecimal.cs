/*
 * Stores a decimal answer for one AnswerContent behind IContent.
 */
namespace TelviVo.DataModel.Entities
{
    public class AnswerContentDecimal : IContent {

        public int AnswerContentDecimalId { get; set; }
        public int AnswerContentId { get; set; }
        public decimal Value { get; set; }

        public virtual AnswerContent AnswerContent { get; set; }

        #region IContent Members

        public int Id
        {
            get { return AnswerContentDecimalId; }
        }

        public int ContentId
        {
            get { return AnswerContentId; }
            set { AnswerContentId = value; }
        }

        public object value { get { return Value; } }

        /// <summary>
        /// Unboxing needs an exact boxed decimal. Passing a boxed int such as 5 throws
        /// InvalidCastException, so callers must pass 5m.
        /// </summary>
        public bool ValueEquals(object entity) { return Value == (decimal)entity; }

        #endregion
    }
}
