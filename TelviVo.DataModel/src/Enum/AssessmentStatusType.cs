/*
 * Active or inactive status for an assessment, numbered from 1.
 */
namespace TelviVo.DataModel.Enum
{   
    public enum AssessmentStatusType
    {
        Active = 1,
        Inactive = 2
    }
}
