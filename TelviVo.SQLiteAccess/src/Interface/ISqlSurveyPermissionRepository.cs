/*
 * Declares the contract for the local store of survey permissions, extending ISQLiteDatabaseBase.
 * GetUserPermissionedSurveyIds returns only ids, while GetUserSurveyPermissions returns whole
 * rows.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlSurveyPermissionRepository : ISQLiteDatabaseBase
    {
        List<SurveyPermission> GetUserSurveyPermissions();

        void DeletePermissionNotInListOfSurveys(List<int> surveyIds);

        List<int> GetUserPermissionedSurveyIds();

        SurveyPermission GetBySurveyId(int id);

        void AddSurveyPermissions(List<SurveyPermissionDTO> permissions);
    }
}
