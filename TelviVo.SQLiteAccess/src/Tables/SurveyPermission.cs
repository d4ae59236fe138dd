/*
 * Maps a master survey's permission flags between the server's SurveyPermissionDTO and a local
 * SQLite row. The DTO constructor first runs the parameterless one, then copies every flag from
 * the DTO. UpdatePermission overwrites the flags of a row already loaded and hands back the same
 * object. GetSurveyPermissionDTO copies the flags back out, so a row built from a DTO and then
 * read back yields that DTO's flags and survey id.
 */
using TelviVo.DataModel.TransferObjects;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    /// <summary>
    /// Local permission flags for a master survey, per user group and company.
    /// </summary>
    public class SurveyPermission
    {
        public int Id { get; set; }

        /// <summary>
        /// Not marked NotNull like the ids below it, but as an int it can never be null; a row from
        /// the empty constructor keeps 0 here.
        /// </summary>
        public int MasterSurveyId { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        /// <summary>
        /// The ten flags from here down are copied one by one in the DTO constructor,
        /// UpdatePermission and GetSurveyPermissionDTO, so a new flag must be added in all three
        /// places or it will be lost in that direction.
        /// </summary>
        public bool Complete { get; set; }

        public bool Create { get; set; }

        public bool Read { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public bool ModifyCompleted { get; set; }
        public bool ShowScoringQuestion { get; set; }

        public bool ShowScoringQuestionGroup { get; set; }

        public bool ShowScoringSurvey { get; set; }
        public bool ShowConditionCalculation { get; set; }

        /// <summary>
        /// Every permission starts denied, so a row built without a DTO grants nothing.
        /// </summary>
        public SurveyPermission()
        {
            Create = false;
            Read = false;
            Update = false;
            Delete = false;
            ModifyCompleted = false;
            Complete = false;
            ShowScoringQuestion = false;
            ShowScoringQuestionGroup = false;
            ShowScoringSurvey = false;
            ShowConditionCalculation = false;
        }

        /// <summary>
        /// The DTO is read at once and must not be null; the user group and company come from the
        /// arguments, not from the DTO.
        /// </summary>
        public SurveyPermission(SurveyPermissionDTO surveyPermissionDto, int userGroupId, int companyId)
            : this()
        {
            Create = surveyPermissionDto.Create;
            Delete = surveyPermissionDto.Delete;
            // The DTO's SurveyId is stored as MasterSurveyId, and GetSurveyPermissionDTO maps it
            // back.
            MasterSurveyId = surveyPermissionDto.SurveyId;
            Read = surveyPermissionDto.Read;
            Update = surveyPermissionDto.Update;
            ModifyCompleted = surveyPermissionDto.ModifyCompleted;
            Complete = surveyPermissionDto.Complete;
            ShowScoringQuestion = surveyPermissionDto.ShowScoringQuestion;
            ShowScoringQuestionGroup = surveyPermissionDto.ShowScoringQuestionGroup;
            ShowScoringSurvey = surveyPermissionDto.ShowScoringSurvey;
            ShowConditionCalculation = surveyPermissionDto.ShowConditionCalculation;
            // Any UserGroupId the DTO carries is ignored here, so the caller's value is what
            // GetSurveyPermissionDTO later reports.
            UserGroupId = userGroupId;
            CompanyId = companyId;
        }

        /// <summary>
        /// Refreshes only the flags. MasterSurveyId, UserGroupId and CompanyId stay as stored.
        /// </summary>
        public SurveyPermission UpdatePermission(SurveyPermissionDTO surveyPermission)
        {
            Create = surveyPermission.Create;
            Delete = surveyPermission.Delete;
            Read = surveyPermission.Read;
            Update = surveyPermission.Update;
            ModifyCompleted = surveyPermission.ModifyCompleted;
            Complete = surveyPermission.Complete;
            ShowScoringQuestion = surveyPermission.ShowScoringQuestion;
            ShowScoringQuestionGroup = surveyPermission.ShowScoringQuestionGroup;
            ShowScoringSurvey = surveyPermission.ShowScoringSurvey;
            ShowConditionCalculation = surveyPermission.ShowConditionCalculation;
            // Returning the same instance lets the caller pass the updated row straight on, for
            // example to a save.
            return this;
        }

        /// <summary>
        /// CompanyId is not carried back into the DTO.
        /// </summary>
        public SurveyPermissionDTO GetSurveyPermissionDTO()
        {
            return new SurveyPermissionDTO
            {
                Create = Create,
                Delete = Delete,
                SurveyId = MasterSurveyId,
                Read = Read,
                Update = Update,
                ModifyCompleted = ModifyCompleted,
                Complete = Complete,
                ShowScoringQuestion = ShowScoringQuestion,
                ShowScoringQuestionGroup = ShowScoringQuestionGroup,
                ShowScoringSurvey = ShowScoringSurvey,
                ShowConditionCalculation = ShowConditionCalculation,
                UserGroupId = UserGroupId
            };
        }
    }
}
