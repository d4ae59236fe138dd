/*
 * Carries one text answer value, linked to its answer content by id.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentTextDTO
    {
        public int AnswerContentTextId { get; set; }
        public int AnswerContentId { get; set; }
        public string Value { get; set; }
    }
}
