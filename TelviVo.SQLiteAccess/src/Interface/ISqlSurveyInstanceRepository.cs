/*
 * Declares the contract for storing and querying survey instances in the local SQLite database,
 * extending ISQLiteDatabaseBase. Its members cover lookup by id, module content and assessment,
 * paging and counting, creation, soft and hard deletion, completion, sharing and upload-status
 * checks. Several methods take both an assessmentInstanceId and a localAssessmentInstanceId, so
 * callers must keep the two kinds of id apart.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.DataModel.MobileEntities;
using System.Collections.Generic;
using TelviVo.SQLiteAccess.Tables;
namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlSurveyInstanceRepository : ISQLiteDatabaseBase
    {
        void SetEditingStatus(int id, bool isEditing);

        void ResetEditingFlags();

        SurveyInstance GetBySurveyInstanceId(int id);

        SurveyInstance GetSurveyInstanceForAssessment(int surveyId, int moduleContentId, int assessmentInstanceId, int localAssessmentInstanceId);

        List<SurveyInstance> GetByModuleContentId(int surveyId, int moduleContentId);

        /// <summary>
        /// countLocalInstancesOnly defaults to false, so existing callers may pass only the module
        /// content id.
        /// </summary>
        List<SurveyNameWithInstanceCountDTO> GetSurveysAndSurveyInstanceCount(int moduleContentId, bool countLocalInstancesOnly = false);

        /// <summary>
        /// Both trailing flags default to false, so callers may pass only the ids and paging
        /// values.
        /// </summary>
        List<SurveyInstancesByPageMobileDTO> GetSurveyInstancesByPage(int masterSurveyId, int moduleContentId, int pageNumber,
            int pageSize, bool returnLastCompletedAndActiveInstancesOnly = false, bool returnLocalSurveyInstancesOnly = false);

        /// <summary>
        /// hydratedSurveyInstance defaults to null, so a call may supply only the survey and module
        /// content ids.
        /// </summary>
        SurveyInstance CreateSurveyInstance(int surveyId, int moduleContentId, bool doSync = false,
            SurveyInstanceHydrateDTO hydratedSurveyInstance = null);

        void DeleteSurveyInstanceNotInList(List<int> surveyInstances);

        void SoftDelete(int id, bool doSync = false);

        /// <summary>
        /// Unlike SoftDelete, which returns nothing, this returns a bool the caller can check for
        /// the outcome.
        /// </summary>
        bool HardDelete(int id);

        bool RemoveSurveyInstanceForSurveyManager(int id);

        void AddSurveyInstances(List<SurveyInstanceHydrateDTO> surveyInstances);

        /// <summary>
        /// Returns a SurveyInstanceHydrateDTO, so the caller gets the completed instance back as a
        /// transfer object.
        /// </summary>
        SurveyInstanceHydrateDTO CompleteSurveyInstance(int id, bool doSync = false);

        void ShareSurveyInstance(EmailInstanceDTO emailInstanceDto, int id, bool doSync = false);

        void UpdateDatesForLocalInstance(SurveyInstance localInstance, SurveyInstanceHydrateDTO hydratedInstance);

        /// <summary>
        /// Returns instance ids rather than entities, and orderDesc defaults to false.
        /// </summary>
        List<int> SortSurveyInstancesByCompletedDate(int moduleContentId, bool orderDesc = false);

        List<int> SortSurveyInstancesByModifiedDate(int moduleContentId, bool orderDesc = false);

        List<SurveyInstance> GetAllCompletedBySurveyIdAndModuleContentId(int surveyId, int moduleContentId, bool doSync = false);

        SurveyInstance GetLastCompletedBySurveyIdAndModuleContentId(int surveyId, int moduleContentId);

        void DeleteCompletedSurveyInstances(int surveyId, int moduleContentId);

        void AddCompletedSurveyInstance(SurveyInstanceHydrateDTO surveyInstance);

        /// <summary>
        /// Takes the ids to remove, where DeleteSurveyInstanceNotInList takes a list of ids named
        /// as the ones to exclude.
        /// </summary>
        void DeleteSurveyInstanceBySurveyInstanceIds(List<int> surveyInstanceIds);

        void DeleteOldestCompletedSurveyInstances(int surveyId);

        List<SurveyManagerDTO> GetSurveyManagerData(int moduleId);

        SurveyInstanceHydrateDTO GetHydratedSurveyInstance(int localSurveyInstanceId);

        SurveyInstanceInfoDTO GetSurveyInstanceInfo(int localSurveyInstanceId);

        List<SurveyInstance> GetAllSurveyInstancesForAssessment(int localAssessmentInstanceId);

        SurveyInstance GetLastUpdatedInstanceInstance(int assessmentInstanceId, int surveyId, int moduleContentId);

        /// <summary>
        /// Neither this nor ResetUploadedStatusSurveyInstance takes an instance id, and both report
        /// a single bool.
        /// </summary>
        bool GetUploadedStatusSurveyInstance();

        bool ResetUploadedStatusSurveyInstance();
    }
}
