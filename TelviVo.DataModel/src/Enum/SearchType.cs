/*
 * Search over module content (0, the default) or related module content (1).
 */
namespace TelviVo.DataModel.Enum
{
    public enum SearchType
    {
        ModuleContent = 0,
        RelatedModuleContent = 1
    }
}
