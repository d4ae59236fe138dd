/*
 * Pairs a master assessment id with its count of assessment instances.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentInstanceWithCountDTO
    {
        public int MasterAssessmentId { get; set; }
        public int AssessmentInstanceCount { get; set; }
    }
}
