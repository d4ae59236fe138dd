/*
 * Extends an assessment instance with its hydrated module content, the child hierarchy of that
 * content, the full assessment and its survey instances. Both lists start empty; the object
 * properties start null.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentInstanceContentDTO : AssessmentInstanceDTO
    {
        public AssessmentInstanceContentDTO()
        {
            this.ModuleContentChildren = new List<ModuleModuleAssessmentHierarchyDTO>();
            SurveyInstances = new List<SurveyInstanceDTO>();
        }

        public ModuleContentHydratedDTO ModuleContent { get; set; }
        public IList<ModuleModuleAssessmentHierarchyDTO> ModuleContentChildren { get; set; }
        public AssessmentFullDTO Assessment { get; set; }
        public IList<SurveyInstanceDTO> SurveyInstances { get; set; }
    }
}
