/*
 * Holds rows of recent assessment instances for a report, together with a MaxResults integer. The
 * list starts empty and MaxResults starts at 0.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentSearchResultsRecentAssessmentInstancesDTO
    {
        public AssessmentSearchResultsRecentAssessmentInstancesDTO()
        {
            AssessmentInstances = new List<ReportRecentAssessmentInstnaceResultDTO>();
        }
        public ICollection<ReportRecentAssessmentInstnaceResultDTO> AssessmentInstances { get; set; }

        public int MaxResults { get; set; }
    }
}
