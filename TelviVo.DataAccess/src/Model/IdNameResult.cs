namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Class that results in <see cref="TelviVo.DataModel.Entities.Survey"/> or <see cref="TelviVo.DataModel.Entities.SurveyInstance"/> 
    /// identifiers.
    /// </summary>
    public class ResultItem
    {
        /// <summary>
        /// Foreign key reference identifier to a <see cref="TelviVo.DataModel.Entities.Survey"/> entity.
        /// </summary>
        public int SurveyId { get; set; }

        /// <summary>
        /// Foreign key reference identifier to a <see cref="TelviVo.DataModel.Entities.ModuleContent"/> entity.
        /// </summary>
        public int ModuleContentId { get; set; }
    }

    /// <summary>
    /// Class that defines a results object that contains Survey Ids.
    /// </summary>
    public class GetSurveyIdsResults
    {
        /// <summary>
        /// List of Survey Ids.
        /// </summary>
        public System.Collections.Generic.List<int> value { get; set; }
    }
}
