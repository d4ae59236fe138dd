/*
 * Completion state of a group; Inactive is 0 and so the default.
 */
namespace TelviVo.DataModel.Enum
{
    public enum GroupCompletionType
    {
        Inactive = 0,
        Active = 1,
        Complete = 2
    }
}
