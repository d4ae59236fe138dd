/*
 * Carries one integer document answer value, linked to its answer content.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentDocumentDTO
    {
        public int AnswerContentDocumentId { get; set; }
        public int AnswerContentId { get; set; }
        public int Value { get; set; }
    }
}
