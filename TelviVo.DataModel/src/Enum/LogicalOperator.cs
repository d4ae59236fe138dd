/*
 * And (1) or Or (2) for combining conditions.
 */
namespace TelviVo.DataModel.Enum
{
    public enum LogicalOperator
    {
        And = 1,
        Or = 2
    }
}
