/*
 * Value types a condition can compare, from scalars to user groups, intervals and geography.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ConditionValueType
    {
        Value = 1,
        Int = 2,
        String = 3,
        DateTime = 4,
        Decimal = 5,
        Bit = 6,
        UserGroup = 7,
        DateInterval = 8,
        Geo = 9
    }
}
