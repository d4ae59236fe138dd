/*
 * Handles the local Survey table, in which each row belongs to a user group and a company and
 * several rows can share one master survey id. Reads return the distinct master ids, a single
 * survey, or the row with the largest SurveyId per master survey. GetHydratedSurveysForUser and
 * DeleteSurveysWithNoUserRights first ask SqlUoW.SurveyPermissions, and the former also
 * SqlUoW.AssessmentSurveys, for id lists, and only then take this class's lock to run the SQL.
 * AddSurveys merges DTOs by SurveyId. Failures are logged and give an empty list, null or
 * "Unknown".
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlSurveyRepository : SQLiteDatabaseBase, ISqlSurveyRepository
    {
        static object locker = DatabaseLocker;

        public List<int> GetMasterSurveyIds()
        {
            try
            {
                lock (locker)
                {
                    SqlStatement = $"select * from {nameof(SQLiteAccess.Tables.Survey)} where {nameof(SQLiteAccess.Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                        $" and {nameof(SQLiteAccess.Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}" +
                                        $" and {nameof(SQLiteAccess.Tables.Survey.MasterSurveyId)} is not null";
                    // The SQL excludes null MasterSurveyId rows, so .Value here cannot meet a
                    // null.
                    return Database.Query<SQLiteAccess.Tables.Survey>(SqlStatement).Select(x => x.MasterSurveyId.Value).Distinct().ToList();
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog($"Exception in SqlSurveyRepository method GetMasterSurveyIds executing SQL: {SqlStatement}", x);
            }
            return new List<int>();
        }
        public Tables.Survey GetBySurveyId(int surveyId)
        {
            try
            {
                lock (locker)
                {
                    SqlStatement = $"select * from {nameof(SQLiteAccess.Tables.Survey)} where {nameof(SQLiteAccess.Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                        $" and {nameof(SQLiteAccess.Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}" +
                                        $" and {nameof(SQLiteAccess.Tables.Survey.SurveyId)} = {surveyId}";
                    return Database.Query<SQLiteAccess.Tables.Survey>(SqlStatement).FirstOrDefault();
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog($"Exception in SqlSurveyRepository method GetMasterSurveyIds executing SQL: {SqlStatement}", x);
            }
            return null;
        }
        public Tables.Survey GetMostRecentPublishedSurveyByMasterSurveyId(int masterSurveyId)
        {
            // Starts as null so that a missing row and a failure both return null.
            var response = (SQLiteAccess.Tables.Survey)null;

            try
            {
                lock (locker)
                {
                    // The subquery picks the largest SurveyId for the master survey; e.g. versions
                    // 41 and 57 give 57. With no rows Max gives NULL, In (NULL) matches nothing
                    // and the result is null.
                    string subquery = $"Select Max({nameof(SQLiteAccess.Tables.Survey.SurveyId)}) From {nameof(SQLiteAccess.Tables.Survey)} " +
                                          $"Where {nameof(SQLiteAccess.Tables.Survey.MasterSurveyId)} = {masterSurveyId} " +
                                          $"And {nameof(SQLiteAccess.Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId} " +
                                          $"And {nameof(SQLiteAccess.Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}";

                    SqlStatement = $"Select * From {nameof(SQLiteAccess.Tables.Survey)} Where {nameof(SQLiteAccess.Tables.Survey.SurveyId)} In ({subquery}) " +
                                   $"And {nameof(SQLiteAccess.Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId} " +
                                   $"And {nameof(SQLiteAccess.Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}";

                    response = Database.Query<SQLiteAccess.Tables.Survey>(SqlStatement).FirstOrDefault();
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog("Exception in SqlSurvey Repository method GetMostRecentPublishedSurveyByMasterSurveyId.", x);
                response = null;
            }
            return response;
        }

        public List<Tables.Survey> GetHydratedSurveysForUser(ModuleHydratedDTO module)
        {
            try
            {
                // Assessment master ids are removed from the permitted ids, and the rest are kept
                // only if the module lists them as a SurveyId; e.g. permitted [3,4,9], assessment
                // [4] and module surveys 3 and 5 leave [3].
                var assessmentSurveyIds = SqlUoW.AssessmentSurveys.GetMasterSurveyIds();
                var surveys = SqlUoW.SurveyPermissions.GetUserPermissionedSurveyIds().Where(x => !assessmentSurveyIds.Contains(x)).ToList();
                surveys = surveys.FindAll(x => module.Module.ModuleSurveys.Exists(m => m.SurveyId == x));

                lock (locker)
                {
                    // For each permitted master id the inner select takes the largest SurveyId
                    // among non-sub-surveys; an empty id list gives "in ()", which matches
                    // nothing, so the result is empty.
                    SqlStatement = $"Select * from {nameof(Tables.Survey)} where {nameof(Tables.Survey.SurveyId)} in (select max({nameof(Tables.Survey.SurveyId)}) " +
                                    $"from {nameof(Tables.Survey)} where {nameof(Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                    $" and {nameof(Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId} and {nameof(Tables.Survey.MasterSurveyId)} in ({string.Join(",", surveys)})" + 
                                    $" and {nameof(Tables.Survey.IsSubSurvey)} = 0 group by {nameof(Tables.Survey.MasterSurveyId)})" + 
                                    $" and {nameof(Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                    $" and {nameof(Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}";
                    return Database.Query<Tables.Survey>(SqlStatement);
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog($"Exception in SqlSurveyRepository method GetHydratedSurveysForUser executing SQL: {SqlStatement}", x);
            }
            return new List<Tables.Survey>();
        }
        /// <summary>
        /// Rows are matched by SurveyId: matches are updated from the DTO, and the rest are
        /// inserted with isSubSurvey, the session's company and a user group that falls back to 0
        /// when null.
        /// </summary>
        public void AddSurveys(List<SurveyDTO> surveys, bool isSubSurvey) 
        {
            try
            {
                // A local variable is used, so an exception logged from this method carries no SQL
                // text.
                var sqlStatement = $"select * from {nameof(SQLiteAccess.Tables.Survey)}" + 
                                   $" Where {nameof(SQLiteAccess.Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                   $" and {nameof(SQLiteAccess.Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}";

                // The existing rows are read before the lock is taken; only the inserts and
                // updates run under it.
                var data = Database.Query<SQLiteAccess.Tables.Survey>(sqlStatement);
                var updates = surveys.Join(data,
                    s => s.SurveyId,
                    c => c.SurveyId,
                    (s, c) => { c.UpdateSurvey(s); return c; }).ToList();

                var inserts = surveys.Where(s => !updates.Select(u => u.SurveyId).Contains(s.SurveyId)).
                               Select(s => new TelviVo.SQLiteAccess.Tables.Survey (s, SqlUoW.Sessions.UserGroupId.GetValueOrDefault(), SqlUoW.Sessions.CompanyId, isSubSurvey)).ToList();

                lock (locker)
                {
                    Database.InsertAll(inserts);
                    Database.UpdateAll(updates);
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog("Exception in SqlSurveyRepository method AddSurveys", x);
            }
        }
        public void DeleteSurveysWithNoUserRights() 
        {
            try
            {
                // The permission list is read before taking this lock. An empty list gives "not in
                // ()", which SQLite reads as true for every row, so all of the group's main surveys
                // are deleted.
                var surveyIds = SqlUoW.SurveyPermissions.GetUserPermissionedSurveyIds();
                lock (locker)
                {
                    // IsSubSurvey = 0 keeps sub-surveys. With a non-empty id list, rows whose
                    // MasterSurveyId is NULL are also kept, because NOT IN against NULL is not
                    // true.
                    SqlStatement = $"delete from {nameof(SQLiteAccess.Tables.Survey)} where {nameof(SQLiteAccess.Tables.Survey.MasterSurveyId)} not in ({string.Join(",", surveyIds)})" +
                                      $" and {nameof(SQLiteAccess.Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                      $" and {nameof(SQLiteAccess.Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}" +
                                      $" and {nameof(SQLiteAccess.Tables.Survey.IsSubSurvey)} = 0";
                    Database.Query<SQLiteAccess.Tables.Survey>(SqlStatement);
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog($"Exception in SqlSurveyRepository method DeleteSurveysWithNoUserRights executing SQL: {SqlStatement}", x);
            }
        }
        public string GetSurveyName(int surveyId)
        {
            string name = "";
            try
            {
                SqlStatement = $"Select {nameof(SQLiteAccess.Tables.Survey.Name)} From {nameof(SQLiteAccess.Tables.Survey)} Where {nameof(SQLiteAccess.Tables.Survey.SurveyId)} = {surveyId} " +
                               $"And {nameof(SQLiteAccess.Tables.Survey.UserGroupId)} = {SqlUoW.Sessions.UserGroupId} " +
                               $"And {nameof(SQLiteAccess.Tables.Survey.CompanyId)} = {SqlUoW.Sessions.CompanyId}";

                // "Unknown" is returned when no row matches or the name is null, and the catch
                // below gives the same value after a failure.
                name = Database.Query<SQLiteAccess.Tables.Survey>(SqlStatement).FirstOrDefault()?.Name ?? "Unknown";
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog($"Exception in SqlSurveyRepository method GetSurveyName executing SQL: {SqlStatement}", x);
                name = "Unknown";
            }
            return name;
        }
    }
}
