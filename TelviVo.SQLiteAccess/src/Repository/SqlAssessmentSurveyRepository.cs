using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.SQLiteAccess.Repository
{
  /// <summary>
  /// Queries here are always scoped to the session's UserGroupId and CompanyId, so rows saved for
  /// another user or company are never seen.
  /// </summary>
  public class SqlAssessmentSurveyRepository : SQLiteDatabaseBase, ISqlAssessmentSurveyRepository
  {
    private static object locker = DatabaseLocker;

    /// <summary>
    /// Determine if a selected assessment and the survey are still in the database
    /// </summary>
    /// <param name="assessmentId"></param>
    /// <param name="masterSurveyId"></param>
    /// <returns></returns>
    public bool Exists(int assessmentId, int masterSurveyId)
    {
      // The lock is the one every repository shares, so it serialises all work on the database.
      lock (locker)
      {
        // UserGroupId.Value throws when the session has no user group; that exception is not
        // caught here and reaches the caller.
        var results = from x in Database.Query<AssessmentSurvey>(string.Format("select * from AssessmentSurvey where MasterAssessmentId = {0} and MasterSurveyId = {1} and UserGroupId = {2} and CompanyId = {3}", assessmentId, masterSurveyId, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId))
                      select x;

        return results.Any();
      }
    }

    /// <summary>
    /// Get the survey ids that have been saved for the user
    /// </summary>
    /// <returns></returns>
    public List<int> GetMasterSurveyIds()
    {
      lock (locker)
      {
        // One id is returned per saved row, so a survey saved under several assessments appears
        // more than once.
        var ids = from x in Database.Query<AssessmentSurvey>(string.Format("select * from AssessmentSurvey where UserGroupId = {0} and CompanyId = {1}", SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId))
                  select x.MasterSurveyId;

        return ids.ToList();
      }
    }
  }
}
