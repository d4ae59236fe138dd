/*
 * Kinds of panel, 1 to 7, from fields and notes to maps and sub-module config.
 */
namespace TelviVo.DataModel.Enum
{
    public enum PanelType
    {
        Field = 1,
        Reference = 2,
        Note = 3,
        Report = 4,
        Map = 5,
        Custom = 6,
        SubModuleConfig = 7
    }
}
