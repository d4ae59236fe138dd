/*
 * Extends AssessmentInstanceDTO with a local id and a local flag, and can be built by copying an
 * existing instance DTO.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.MobileEntities {
    public class AssessmentInstancesByPageMobileDTO : AssessmentInstanceDTO {
        public int LocalAssessmentInstanceId { get; set; }
        public bool IsLocalAssessmentInstance { get; set; }

        /// <summary>
        /// Required because declaring the copying constructor removes the implicit parameterless
        /// one.
        /// </summary>
        public AssessmentInstancesByPageMobileDTO() {}

        /// <summary>
        /// Copies ten base fields. LocalAssessmentInstanceId and IsLocalAssessmentInstance stay 0
        /// and false, and a null argument throws NullReferenceException.
        /// </summary>
        public AssessmentInstancesByPageMobileDTO(AssessmentInstanceDTO assessmentInstance) {
            AssessmentInstanceId = assessmentInstance.AssessmentInstanceId;
            AssessmentId = assessmentInstance.AssessmentId;
            ModuleContentId = assessmentInstance.ModuleContentId;
            IsDeleted = assessmentInstance.IsDeleted;
            CompletedByUserId = assessmentInstance.CompletedByUserId;
            Completed = assessmentInstance.Completed;
            Created = assessmentInstance.Created;
            Modified = assessmentInstance.Modified;
            CreatedByUserId = assessmentInstance.CreatedByUserId;
            LastModifiedByUserId = assessmentInstance.LastModifiedByUserId;
        }
    }
}
