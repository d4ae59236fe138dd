/*
 * Extends the generic SurveyDTO repository with user survey permissions, hydrated surveys for a
 * module, master survey ids per module content, the latest published hydrated survey, and modified
 * but unpublished master surveys.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLiteTables = TelviVo.SQLiteAccess.Tables;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ISurveyRepository : IRepository<SurveyDTO>
    {
        /// <summary>
        /// The survey id list defaults to null.
        /// </summary>
        void LoadUserSurveyPermission(List<int> surveyIds = null);

        List<SQLiteTables.SurveyPermission> GetUserSurveyPermission();

        void LoadHydratedSurveys();

        List<SQLiteTables.Survey> GetHydratedSurveysForUser(ModuleHydratedDTO module);

        SurveyDTO FindSurvey(int surveyId);

        Task<List<MobileSurveyDisplayDTO>> GetModifiedAndNotPublishedMasterSurveys(int moduleId);

        List<int> GetMasterSurveyIdsForModuleContentId(int moduleContentId);

        Task<SurveyDTO> GetHydratedSurvey(int surveyId);

        Task<SurveyDTO> GetMostRecentPublishedHydratedSurvey(int masterSurveyId);

        /// <summary>
        /// Permission lookups come in a single and a batch form, both keyed by master survey id.
        /// </summary>
        Task<SurveyPermissionDTO> GetUserPermissionForSurvey(int masterSurveyId);

        Task<List<SurveyPermissionDTO>> GetUserPermissionsForSurveys(List<int> masterSurveyIds);
    }
}
