/*
 * Holds one row that relates an original module content to a related one, with a Generation number
 * and a name.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleContentHierarchyDTO
    {
        public int OriginalModuleContentId { get; set; }

        public int RelatedModuleContentId { get; set; }

        public int Generation { get; set; }

        public string ModuleContentName { get; set; }
    }
}
