/*
 * Transfer object for an assessment instance tied to a module content, with completion and audit
 * fields. It can be built empty, copied in full from an AssessmentInstance entity, or started from
 * an AssessmentInstanceContentDTO.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentInstanceDTO
    {
        public AssessmentInstanceDTO() { }

        /// <summary>
        /// Copies all ten fields from entity, which must not be null.
        /// </summary>
        public AssessmentInstanceDTO(AssessmentInstance entity)
        {
            this.AssessmentInstanceId = entity.AssessmentInstanceId;
            this.AssessmentId = entity.AssessmentId;
            this.ModuleContentId = entity.ModuleContentId;
            this.IsDeleted = entity.IsDeleted;
            this.CompletedByUserId = entity.CompletedByUserId;
            this.Completed = entity.Completed;
            this.Created = entity.Created;
            this.Modified = entity.Modified;
            this.CreatedByUserId = entity.CreatedByUserId;
            this.LastModifiedByUserId = entity.LastModifiedByUserId;
        }

        /// <summary>
        /// Copies only AssessmentId and ModuleContentId and marks the instance as not deleted. The
        /// id and user ids stay 0, the completion fields stay null, and the timestamps keep the
        /// DateTimeOffset default, so they must be set separately where needed.
        /// </summary>
        public AssessmentInstanceDTO(AssessmentInstanceContentDTO dto)
        {
            this.AssessmentId = dto.AssessmentId;
            this.ModuleContentId = dto.ModuleContentId;
            this.IsDeleted = false;
        }
        public int AssessmentInstanceId { get; set; }
        public int AssessmentId { get; set; }
        public int ModuleContentId { get; set; }
        public bool IsDeleted { get; set; }
        public int? CompletedByUserId { get; set; }
        public DateTimeOffset? Completed { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
