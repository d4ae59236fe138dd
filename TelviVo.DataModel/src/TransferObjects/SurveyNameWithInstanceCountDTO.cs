namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// Pairs a master survey id and name with its instance count. The local query fills it by
    /// these column names.
    /// </summary>
    public class SurveyNameWithInstanceCountDTO
    {
        public int MasterSurveyId { get; set; }
        public string Name { get; set; }
        public int SurveyInstanceCount { get; set; }
    }
}
