/*
 * Carries one integer answer value, linked to its answer content by id.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentValueDTO
    {
        public int AnswerContentValueId { get; set; }
        public int AnswerContentId { get; set; }
        public int Value { get; set; }
    }
}
