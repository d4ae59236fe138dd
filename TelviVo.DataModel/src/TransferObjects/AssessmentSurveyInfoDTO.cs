/*
 * Groups a master survey id with an associated survey id, a last published survey id, and a status
 * string.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentSurveyInfoDTO
    {
        public int MasterSurveyId { get; set; }
        public int AssociatedSurveyId { get; set; }
        public int LastPublishedSurveyId { get; set; }
        public string Status { get; set; }
    }
}
