/*
 * Pairs a master assessment id and name with a count of its assessment instances.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentNameWithInstanceCountDTO
    {
        public int MasterAssessmentId { get; set; }
        public string Name { get; set; }
        public int AssessmentInstanceCount { get; set; }
    }
}
