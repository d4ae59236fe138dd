/*
 * Wraps a single integer under a property named value.
 */
namespace TelviVo.DataModel.MobileEntities
{
    public class GetPublishedAssessmentIdReturn {

        public int value { get; set; }
    }
}
