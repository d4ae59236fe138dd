/*
 * Aggregates to apply; None is 0, so a default value means no aggregate.
 */
namespace TelviVo.DataModel.Enum
{
    public enum AggregatedFunction
    {
        None = 0,
        Count = 1,
        GroupBy = 2,
        Sum = 3,
        Avg = 4
    }
}
