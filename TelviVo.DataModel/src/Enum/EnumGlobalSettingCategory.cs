/*
 * Categories that global settings are grouped under, numbered from 1.
 */
namespace TelviVo.DataModel.Enum
{
    public enum EnumGlobalSettingCategory
    {
        General = 1,
        Galralin = 2,
        GoogleAnalytics = 3
    }
}
