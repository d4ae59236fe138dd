/*
 * Builds the mobile form of a module-module assessment by copying the eight base fields from
 * either source DTO type. Both constructors copy the same set.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.MobileEntities
{
    public class ModuleModuleAssessmentMobileDTO : ModuleModuleAssessmentBaseDTO
    {
        /// <summary>
        /// No parameterless constructor is declared, so instances can only be made from a source
        /// DTO. A null source throws NullReferenceException.
        /// </summary>
        public ModuleModuleAssessmentMobileDTO(ModuleModuleAssessmentDTO moduleModuleAssessment) {
            this.ModuleModuleAssessmentId = moduleModuleAssessment.ModuleModuleAssessmentId;
            this.ModuleModuleAssessmentGuid = moduleModuleAssessment.ModuleModuleAssessmentGuid;
            this.AssessmentId = moduleModuleAssessment.AssessmentId;
            this.ModuleId = moduleModuleAssessment.ModuleId;
            this.ModuleModuleId = moduleModuleAssessment.ModuleModuleId;
            this.ParentModuleModuleAssessmentId = moduleModuleAssessment.ParentModuleModuleAssessmentId;
            this.Generation = moduleModuleAssessment.Generation;
            this.ModuleModuleAssessmentSurveys = moduleModuleAssessment.ModuleModuleAssessmentSurveys;
        }
        /// <summary>
        /// Copies the same fields as the first constructor, so a new base field must be added to
        /// both.
        /// </summary>
        public ModuleModuleAssessmentMobileDTO(ModuleModuleAssessmentAltDTO moduleModuleAssessment)
        {
            this.ModuleModuleAssessmentId = moduleModuleAssessment.ModuleModuleAssessmentId;
            this.ModuleModuleAssessmentGuid = moduleModuleAssessment.ModuleModuleAssessmentGuid;
            this.AssessmentId = moduleModuleAssessment.AssessmentId;
            this.ModuleId = moduleModuleAssessment.ModuleId;
            this.ModuleModuleId = moduleModuleAssessment.ModuleModuleId;
            this.ParentModuleModuleAssessmentId = moduleModuleAssessment.ParentModuleModuleAssessmentId;
            this.Generation = moduleModuleAssessment.Generation;
            this.ModuleModuleAssessmentSurveys = moduleModuleAssessment.ModuleModuleAssessmentSurveys;
        }
    }
}
