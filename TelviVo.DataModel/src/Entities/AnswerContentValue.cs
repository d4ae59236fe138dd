/*
 * Stores an integer Value for one AnswerContent behind IContent and matches it the same way as
 * AnswerContentInt.
 */
namespace TelviVo.DataModel.Entities
{
    public class AnswerContentValue : IContent {

        public int AnswerContentValueId { get; set; }
        public int AnswerContentId { get; set; }
        public int Value { get; set; }


        public virtual AnswerContent AnswerContent { get; set; }

        #region IContent Members

        public int Id
        {
            get { return AnswerContentValueId; }
        }

        public int ContentId
        {
            get { return AnswerContentId; }
            set { AnswerContentId = value; }
        }

        public object value { get { return Value; } }

        /// <summary>
        /// Only a boxed int compares equal. Anything else throws on unboxing, and null throws
        /// NullReferenceException.
        /// </summary>
        public bool ValueEquals(object entity) { return Value == (int)entity; }

        #endregion
    }
}
