/*
 * Data types numbered 1 to 9, from scalars and text to user groups and geography.
 */
namespace TelviVo.DataModel.Enum
{
    public enum DataType
    {
        Int = 1,
        Bit = 2,
        DateTimeOffset = 3,
        Decimal = 4,
        Varchar = 5,
        Text = 6,
        Value = 7,
        UserGroup = 8,
        Geography = 9
    }
}
