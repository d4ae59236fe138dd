/*
 * Whether a filter belongs to a report or to something else.
 */
namespace TelviVo.DataModel.Enum
{
    public enum FilterType
    {
        Report = 1,
        Other = 2
    }
}
