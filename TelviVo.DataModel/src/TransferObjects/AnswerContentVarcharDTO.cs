/*
 * Carries one varchar answer value, linked to its answer content by id.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentVarcharDTO
    {
        public int AnswerContentVarcharId { get; set; }
        public int AnswerContentId { get; set; }
        public string Value { get; set; }
    }
}
