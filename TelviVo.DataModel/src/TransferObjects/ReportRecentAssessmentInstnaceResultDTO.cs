/*
 * One row of a recent assessment instance report: module content and assessment ids and names,
 * creation time and user, and completion time and user. The completion fields are nullable.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ReportRecentAssessmentInstnaceResultDTO
    {
        public int ModuleContentId { get; set; }
        public string ModuleContentName { get; set; }
        public string AssessmentName { get; set; }
        public int AssessmentId { get; set; }
        public DateTimeOffset Created { get; set; }
        public int CreatedByUserId { get; set; }
        public DateTimeOffset? Completed { get; set; }
        public int? CompletedByUserId { get; set; }
    }
}
