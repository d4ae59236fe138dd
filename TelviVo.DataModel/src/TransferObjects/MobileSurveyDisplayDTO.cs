/*
 * Survey id and name pair; ModifiedMasterSurveyData holds a list of these.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class MobileSurveyDisplayDTO
    {
        public int SurveyId {get;set;}
        public string Name {get;set;}
    }
}
