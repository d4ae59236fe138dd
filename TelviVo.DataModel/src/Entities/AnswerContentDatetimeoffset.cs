/*
 * Stores a date-time-offset answer for one AnswerContent behind IContent.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class AnswerContentDatetimeoffset : IContent {

        public int AnswerContentDatetimeoffsetId { get; set; }
        public int AnswerContentId { get; set; }
        public DateTimeOffset Value { get; set; }

        public virtual AnswerContent AnswerContent { get; set; }

        #region IContent Members

        public int Id
        {
            get { return AnswerContentDatetimeoffsetId; }
        }

        public int ContentId
        {
            get { return AnswerContentId; }
            set { AnswerContentId = value; }
        }

        public object value { get { return Value; } }

        /// <summary>
        /// DateTimeOffset equality compares the UTC instant, so 12:00 at +02:00 matches 10:00 at
        /// +00:00. The argument must be a boxed DateTimeOffset or the cast throws.
        /// </summary>
        public bool ValueEquals(object entity) { return Value == (DateTimeOffset)entity; }

        #endregion
    }
}
