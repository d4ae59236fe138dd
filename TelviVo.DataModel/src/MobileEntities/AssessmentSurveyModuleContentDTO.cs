/*
 * Pairs a survey id with a module content id.
 */
namespace TelviVo.DataModel.MobileEntities {
    public class AssessmentSurveyModuleContentDTO {
        public int SurveyId { get; set; }
        public int ModuleContentId { get; set; }
    }
}
