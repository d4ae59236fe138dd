/*
 * Carries one date-time-with-offset answer value, linked to its answer content by AnswerContentId.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentDateTimeOffsetDTO
    {
        public int AnswerContentDatetimeoffsetId { get; set; }
        public int AnswerContentId { get; set; }
        public DateTimeOffset Value { get; set; }
    }
}
