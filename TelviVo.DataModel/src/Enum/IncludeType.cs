/*
 * Yes, no or optional inclusion, numbered 1 to 3.
 */
namespace TelviVo.DataModel.Enum
{
    public enum IncludeType
    {
        Yes = 1,
        No = 2,
        Optional = 3
    }
}
