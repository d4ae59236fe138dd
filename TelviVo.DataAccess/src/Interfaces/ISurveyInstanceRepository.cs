/*
 * Extends the generic SurveyInstanceDTO repository with survey instance operations. These are
 * counts and paging per module content, hydrated loads, local add and update, saving to the
 * server, completion, sharing, deletion, and synchronizing the last completed and active
 * instances. Many calls take a server id together with an optional local id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ISurveyInstanceRepository : IRepository<SurveyInstanceDTO>
    {
        Task<List<SurveyNameWithInstanceCountDTO>> GetSurveysAndSurveyInstanceCount(int moduleContentId);

        Task<List<SurveyInstancesByPageMobileDTO>>
            GetSurveyInstancesByPage(int masterSurveyId, int moduleContentId, int pageNumber, int pageSize, bool returnLastCompletedAndActiveInstancesOnly = false);

        Task<SurveyInstanceHydrateDTO> GetHydratedSurveyInstance(int surveyInstanceId, int localSurveyInstanceId = 0);

        Task<SurveyInstanceHydrateDTO> GetHydratedSurveyInstanceForAssessment(int surveyId, int surveyInstanceId, int moduleContentId, int assessmentInstanceId, int localAssessmentInstanceId = 0);

        /// <summary>
        /// By default saveOfflineCopy is false and deleteOldInstances is true.
        /// </summary>
        void SynchronizeLastCompletedAndActiveSurveyInstances(List<int> surveyIds, List<int> moduleContentIds, bool saveOfflineCopy = false, bool deleteOldInstances = true);

        void UploadCompletedSurveyInstance();

        /// <summary>
        /// Returns an int, and doSync defaults to false here as it does on
        /// UpdateLocalSurveyInstance.
        /// </summary>
        int AddLocalSurveyInstance(SurveyInstanceHydrateDTO surveyInstanceHydratedDto, bool doSync = false);

        void UpdateLocalSurveyInstance(int localSurveyInstanceId, SurveyInstanceHydrateDTO surveyInstanceHydratedDto, bool doSync = false, int localAssessmentInstanceId = 0);

        /// <summary>
        /// An already-loaded local row can be passed as an optional argument alongside its local
        /// id.
        /// </summary>
        Task<SurveyInstanceHydrateDTO> SaveSurveyInstanceToServer(int localSurveyInstanceId, SQLiteAccess.Tables.SurveyInstance localSurveyInstance = null);

        /// <summary>
        /// Completion, sharing and deletion take a nullable local id that defaults to null, unlike
        /// the hydrate calls, whose local id defaults to 0.
        /// </summary>
        SurveyInstanceHydrateDTO CompleteSurveyInstance(int surveyInstanceId, int? localSurveyInstanceId = null);

        bool ShareSurveyInstance(EmailInstanceDTO emailInstanceDto, int surveyInstanceId, int? localSurveyInstanceId = null);

        void DeleteSurveyInstance(int surveyInstanceId, int? localSurveyInstanceId = null);

        Task<SurveyInstanceHydrateDTO> GetLastCompletedSurveyInstance(int surveyId, int moduleContnetId);

        void DeleteSurveyInstanceDeletedOnServer(int surveyId, int moduleContentId);
    }
}
