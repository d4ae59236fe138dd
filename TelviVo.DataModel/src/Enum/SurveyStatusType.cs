/*
 * Active or inactive status for a survey, numbered from 1.
 */
namespace TelviVo.DataModel.Enum
{   
    public enum SurveyStatusType
    {
        Active = 1,
        Inactive = 2
    }
}
