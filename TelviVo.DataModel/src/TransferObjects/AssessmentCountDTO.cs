/*
 * Pairs a master assessment id with a count of its instances.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentCountDTO
    {
        public int MasterAssessmentId { get; set; }
        public int InstanceCount { get; set; }
    }
}
