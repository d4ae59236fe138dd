/*
 * Scope of a value list: global, module or survey.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ValueListType
    {
        Global = 1,
        Module = 2,
        Survey = 3
    }
}
