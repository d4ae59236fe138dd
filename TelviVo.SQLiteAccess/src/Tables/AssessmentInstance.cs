/*
 * Stores one assessment instance locally. The constructor copies the ids and the completion and
 * modification fields from an AssessmentInstanceContentDTO into their own columns. It also keeps
 * the whole DTO as JSON in Data. The columns let queries filter without parsing Data, while Data
 * keeps every field of the DTO.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using SQLite;
using System;

namespace TelviVo.SQLiteAccess.Tables
{
    public class AssessmentInstance
    {
        public int Id { get; set; }

        [NotNull]
        public int AssessmentInstanceId { get; set; }

        [NotNull]
        public int AssessmentId { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [NotNull]
        public int ModuleContentId { get; set; }

        public DateTimeOffset? Completed { get; set; }

        public int? CompletedByUserId { get; set; }

        public DateTimeOffset ModifiedDate { get; set; }

        public int LastModifiedByUserId { get; set; }

        public bool IsDeleted { get; set; }

        public bool DoSync { get; set; }

        public string Data { get; set; }

        public AssessmentInstance()
        {
        }

        /// <summary>
        /// userGroupId and companyId come from the caller, not from the DTO. Id and DoSync are not
        /// assigned, so they stay 0 and false.
        /// </summary>
        public AssessmentInstance(AssessmentInstanceContentDTO assessmentInstance, int userGroupId, int companyId)
        {
            AssessmentId = assessmentInstance.AssessmentId;
            AssessmentInstanceId = assessmentInstance.AssessmentInstanceId;
            Completed = assessmentInstance.Completed;
            CompletedByUserId = assessmentInstance.CompletedByUserId;
            ModuleContentId = assessmentInstance.ModuleContentId;
            IsDeleted = assessmentInstance.IsDeleted;
            LastModifiedByUserId = assessmentInstance.LastModifiedByUserId;
            ModifiedDate = assessmentInstance.Modified;
            UserGroupId = userGroupId;
            CompanyId = companyId;
            // The JSON is built from the DTO, not from this row, so later changes to this row's
            // columns are not reflected in Data.
            Data = JsonConvert.SerializeObject(assessmentInstance);
        }
    }
}
