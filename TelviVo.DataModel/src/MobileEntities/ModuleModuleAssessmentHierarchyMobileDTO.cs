/*
 * Flattens a hierarchy entry, taken from either ModuleModuleAssessmentHierarchyDTO or its Alt
 * variant, into a mobile row with non-nullable ids. The display name can be prefixed with the
 * parent's name. Both constructors apply the same mapping, and no parameterless constructor
 * exists.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.MobileEntities
{
    public class ModuleModuleAssessmentHierarchyMobileDTO
    {
        public string DisplayName { get; set; }
        public int ModuleContentId { get; set; }
        public int ModuleId { get; set; }
        public int ModuleModuleId { get; set; }
        public int ModuleModuleAssessmentId { get; set; }

        public ModuleModuleAssessmentHierarchyMobileDTO(ModuleModuleAssessmentHierarchyDTO moduleModuleAssessmentHierarchy, string parentName = null)
        {
            // A parent "Building A" and a child "Floor 2" give "Building A - Floor 2". Only null
            // skips the prefix, so an empty parent name yields " - Floor 2".
            this.DisplayName = parentName == null ? moduleModuleAssessmentHierarchy.DisplayName : parentName + " - " + moduleModuleAssessmentHierarchy.DisplayName;
            this.ModuleContentId = moduleModuleAssessmentHierarchy.ModuleContentId;
            this.ModuleId = moduleModuleAssessmentHierarchy.ModuleId;
            // A missing ModuleModuleId or ModuleModuleAssessmentId becomes 0, so a stored 0 cannot
            // be told apart from no link.
            this.ModuleModuleId = moduleModuleAssessmentHierarchy.ModuleModuleId.HasValue ? moduleModuleAssessmentHierarchy.ModuleModuleId.Value : 0;
            this.ModuleModuleAssessmentId = moduleModuleAssessmentHierarchy.ModuleModuleAssessmentId.HasValue ? moduleModuleAssessmentHierarchy.ModuleModuleAssessmentId.Value : 0;
        }

        /// <summary>
        /// Mirrors the constructor above line for line and differs only in the source type, so any
        /// mapping change belongs in both.
        /// </summary>
        public ModuleModuleAssessmentHierarchyMobileDTO(ModuleModuleAssessmentHierarchyAltDTO moduleModuleAssessmentHierarchy, string parentName = null)
        {
            this.DisplayName = parentName == null ? moduleModuleAssessmentHierarchy.DisplayName : parentName + " - " + moduleModuleAssessmentHierarchy.DisplayName;
            this.ModuleContentId = moduleModuleAssessmentHierarchy.ModuleContentId;
            this.ModuleId = moduleModuleAssessmentHierarchy.ModuleId;
            this.ModuleModuleId = moduleModuleAssessmentHierarchy.ModuleModuleId.HasValue ? moduleModuleAssessmentHierarchy.ModuleModuleId.Value : 0;
            this.ModuleModuleAssessmentId = moduleModuleAssessmentHierarchy.ModuleModuleAssessmentId.HasValue ? moduleModuleAssessmentHierarchy.ModuleModuleAssessmentId.Value : 0;
        }
    }
}
