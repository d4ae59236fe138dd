/*
 * Declares the contract for the local survey table, extending ISQLiteDatabaseBase. It offers
 * lookups by survey id or master survey id, a name lookup and a bulk insert from transfer objects.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlSurveyRepository : ISQLiteDatabaseBase
    {
        List<int> GetMasterSurveyIds();

        Survey GetBySurveyId(int surveyId);

        List<Survey> GetHydratedSurveysForUser(ModuleHydratedDTO module);

        void DeleteSurveysWithNoUserRights();

        /// <summary>
        /// A single isSubSurvey flag covers the whole list, so main surveys and sub-surveys go in
        /// separate calls.
        /// </summary>
        void AddSurveys(List<SurveyDTO> surveys, bool isSubSurvey);

        string GetSurveyName(int surveyId);

        Survey GetMostRecentPublishedSurveyByMasterSurveyId(int masterSurveyId);
    }
}
