/*
 * Defines shapes for listing module content: a base with content id, module id and display name, a
 * variant with a flat list of child id pairs, and two hierarchy classes that nest inside each
 * other in turn. Each collection is created empty in its constructor, so a newly built object
 * never exposes a null child list.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleContentDisplayBaseDTO
    {
        public int ModuleContentId { get; set; }

        public int ModuleId { get; set; }

        public string DisplayName { get; set; }
    }

    public class ModuleContentDisplayDTO : ModuleContentDisplayBaseDTO
    {
        public List<ModuleContentChildDTO> Children { get; set; }

        public ModuleContentDisplayDTO()
        {
            Children = new List<ModuleContentChildDTO>();
        }
    }

    public class ModuleContentChildDTO
    {
        public int ModuleId { get; set; }

        public int ModuleContentId { get; set; }
    }


    /// <summary>
    /// Its children are of the Alt type, whose own children are again of this type. The levels of a
    /// hierarchy therefore alternate between the two classes, and each level carries its own
    /// optional ModuleModuleId and ModuleModuleAssessmentId.
    /// </summary>
    public class ModuleModuleAssessmentHierarchyDTO : ModuleContentDisplayBaseDTO
    {
        public int? ModuleModuleId { get; set; }
        public int? ModuleModuleAssessmentId { get; set; }
        public IList<ModuleModuleAssessmentHierarchyAltDTO> ModuleContentChildren { get; set; }
        public ModuleModuleAssessmentHierarchyDTO()
        {
            ModuleContentChildren = new List<ModuleModuleAssessmentHierarchyAltDTO>();
        }
    }

    public class ModuleModuleAssessmentHierarchyAltDTO : ModuleContentDisplayBaseDTO
    {
        public int? ModuleModuleId { get; set; }
        public int? ModuleModuleAssessmentId { get; set; }
        public IList<ModuleModuleAssessmentHierarchyDTO> ModuleContentChildren { get; set; }
        public ModuleModuleAssessmentHierarchyAltDTO()
        {
            ModuleContentChildren = new List<ModuleModuleAssessmentHierarchyDTO>();
        }
    }
}
