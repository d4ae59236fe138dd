using System;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// One run of a survey against a module content. Completed is null until the run is completed.
    /// </summary>
    public class SurveyInstanceDTO
    {
        public int SurveyInstanceId { get; set; }
        public int? AssessmentInstanceId { get; set; }
        public int SurveyId { get; set; }
        public int ModuleContentId { get; set; }
        public int? CompletedByUserId { get; set; }
        public DateTimeOffset? Completed { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
