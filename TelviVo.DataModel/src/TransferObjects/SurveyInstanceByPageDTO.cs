using System;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// One survey instance of a page of instances, with the name of its survey.
    /// </summary>
    public class SurveyInstanceByPageDTO
    {
        public int SurveyInstanceId { get; set; }
        public int SurveyId { get; set; }
        public int MasterSurveyId { get; set; }
        public string Name { get; set; }
        public DateTimeOffset Created { get; set; }
        public int CreatedByUserId { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int LastModifiedByUserId { get; set; }
        public DateTimeOffset? Completed { get; set; }
    }
}
