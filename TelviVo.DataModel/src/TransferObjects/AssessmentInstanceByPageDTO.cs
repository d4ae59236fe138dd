/*
 * Pairs an assessment instance id with its master assessment id.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentInstanceByPageDTO
    {
        public int AssessmentInstanceId { get; set; }
        public int MasterAssessmentId { get; set; }
    }
}
