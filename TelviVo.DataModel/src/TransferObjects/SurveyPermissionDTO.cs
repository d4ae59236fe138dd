namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// What a user group may do with a survey. SurveyId is the master survey id.
    /// </summary>
    public class SurveyPermissionDTO
    {
        public int SurveyId { get; set; }
        public int UserGroupId { get; set; }
        public bool Complete { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public bool ModifyCompleted { get; set; }
        public bool ShowScoringQuestion { get; set; }
        public bool ShowScoringQuestionGroup { get; set; }
        public bool ShowScoringSurvey { get; set; }
        public bool ShowConditionCalculation { get; set; }
    }
}
