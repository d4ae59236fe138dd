/*
 * Carries one boolean answer value, linked to its answer content by id.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentBitDTO
    {
        public int AnswerContentBitId { get; set; }
        public int AnswerContentId { get; set; }
        public bool Value { get; set; }
    }
}
