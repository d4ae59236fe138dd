/*
 * Holds a survey instance as a table row: identifying and status columns for queries, plus the
 * full SurveyInstanceHydrateDTO as JSON in Data. The DTO constructor fills ids and dates and turns
 * missing optional values into defaults. It leaves the local flags and LocalAssessmentInstanceId
 * at their defaults.
 */
using System;
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class SurveyInstance
    {
        public SurveyInstance()
        {
        }

        public SurveyInstance(SurveyInstanceHydrateDTO surveyInstance, int userGroupId, int companyId)
        {
            SurveyId = surveyInstance.SurveyId;
            UserGroupId = userGroupId;
            CompanyId = companyId;
            ModuleContentId = surveyInstance.ModuleContentId;
            SurveyInstanceId = surveyInstance.SurveyInstanceId;
            // The column is NOT NULL, so a missing assessment instance is stored as 0.
            AssessmentInstanceId = surveyInstance.AssessmentInstanceId.HasValue ? surveyInstance.AssessmentInstanceId.Value : 0;
            CreatedDate = surveyInstance.Created;
            ModifiedDate = surveyInstance.Modified;
            // A missing completion time is stored as default(DateTimeOffset) rather than null,
            // since the property is not nullable.
            CompletedDate = surveyInstance.Completed.HasValue ? surveyInstance.Completed.Value : default(DateTimeOffset);
            LastModifiedByUserId = surveyInstance.LastModifiedByUserId;
            HasBeenTouchedByDevice = false;
            CreatedByUserId = surveyInstance.CreatedByUserId;
            // The JSON comes from the DTO as passed in, so it keeps the null values that the
            // columns above replaced with 0 or the default.
            Data = JsonConvert.SerializeObject(surveyInstance);
        }

        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }
        [NotNull]
        public int CompanyId { get; set; }
        [NotNull]
        public int SurveyInstanceId { get; set; }
        [NotNull]
        public int SurveyId { get; set; }
        [NotNull]
        public int ModuleContentId { get; set; }
        [NotNull]
        public int AssessmentInstanceId { get; set; }

        /// <summary>
        /// Not set by the constructor, so a row built from a DTO has 0 here.
        /// </summary>
        [NotNull]
        public int LocalAssessmentInstanceId { get; set; }
        public bool IsUploading { get; set; }
        public bool DoSync { get; set; }

        public bool IsDeleted { get; set; }
        public bool IsEditing { get; set; }
        public string EmailInstanceDto { get; set; }

        public DateTimeOffset CreatedDate { set; get; }
        public DateTimeOffset ModifiedDate { set; get; }
        public DateTimeOffset CompletedDate { get; set; }
        public DateTimeOffset SyncDate { get; set; }

        public int LastModifiedByUserId { set; get; }

        [NotNull]
        public bool HasBeenTouchedByDevice { set; get; }

        public int CreatedByUserId { get; set; }

        public string Data { get; set; }


    }
}
