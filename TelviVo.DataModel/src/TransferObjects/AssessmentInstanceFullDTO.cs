/*
 * Adds the hydrated module content and the assessment to an assessment instance.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentInstanceFullDTO : AssessmentInstanceDTO
    {
        public ModuleContentHydratedDTO ModuleContent { get; set; }
        public AssessmentDTO Assessment { get; set; }
    }
}
