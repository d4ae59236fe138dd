/*
 * Adds an existence check on an assessment id and master survey id pair, plus a listing of master
 * survey ids.
 */
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlAssessmentSurveyRepository : ISQLiteDatabaseBase
    {
        bool Exists(int assessmentId, int masterSurveyId);

        List<int> GetMasterSurveyIds();
    }
}
