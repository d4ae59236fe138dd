/*
 * Keeps the local survey permission rows for the session's user group and company.
 * GetUserSurveyPermissions returns the rows, GetUserPermissionedSurveyIds reduces them to distinct
 * master survey ids, and GetBySurveyId fetches a single one. AddSurveyPermissions merges incoming
 * DTOs into the stored rows, and DeletePermissionNotInListOfSurveys prunes the rows outside an id
 * list with a single SQL delete. Failures are logged and reported as an empty list or null.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlSurveyPermissionRepository : SQLiteDatabaseBase, ISqlSurveyPermissionRepository
    {
        static object locker = DatabaseLocker;

        public List<SurveyPermission> GetUserSurveyPermissions()
        {
            lock (locker)
            {
                try
                {
                    // UserGroupId is nullable; a null value is interpolated as empty text, which
                    // leaves "UserGroupId =" with no value, so the query fails and the catch
                    // returns an empty list.
                    SqlStatement = $"select * from {nameof(SurveyPermission)} where {nameof(SurveyPermission.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" + 
                                  $" and {nameof(SurveyPermission.CompanyId)} = {SqlUoW.Sessions.CompanyId}";
                    return Database.Query<SurveyPermission>(SqlStatement);
                }
                catch (Exception x)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlSurveyPermissionRepository method GetUserSurveyPermissions executing SQL: {SqlStatement}", x);
                }
                return new List<SurveyPermission>();
            }
        }
        public void DeletePermissionNotInListOfSurveys(List<int> surveyIds)
        {
            lock (locker)
            {
                try
                {
                    // If surveyIds is empty the text ends in "not in ()", which SQLite reads as
                    // true for every row, so all of the group's permissions are removed.
                    SqlStatement = $"delete from SurveyPermission where {nameof(SurveyPermission.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                   $" and {nameof(SurveyPermission.CompanyId)} = {SqlUoW.Sessions.CompanyId}" +
                                   $" and {nameof(SurveyPermission.MasterSurveyId)} not in ({string.Join(",", surveyIds)})";
                    // The delete is sent through Query, and the rows it returns are ignored.
                    Database.Query<SurveyPermission>(SqlStatement);
                }
                catch (Exception x)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlSurveyPermissionRepository method DeletePermissionNotInListOfSurveys executing SQL: {SqlStatement}", x);
                }
            }
        }
        public List<int> GetUserPermissionedSurveyIds()
        {
            lock (locker)
            {
                try
                {
                    SqlStatement = $"select * from {nameof(SurveyPermission)} where {nameof(SurveyPermission.UserGroupId)} = {SqlUoW.Sessions.UserGroupId}" +
                                   $" and {nameof(SurveyPermission.CompanyId)} = {SqlUoW.Sessions.CompanyId}";
                    // Zero ids are dropped and repeats removed, so MasterSurveyId values [5,0,5,7]
                    // give [5,7].
                    return Database.Query<SurveyPermission>(SqlStatement).Where(x => x.MasterSurveyId != 0).Select(x => x.MasterSurveyId).Distinct().ToList();
                }
                catch (Exception x)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlSurveyPermissionRepository method GetUserPermissionedSurveyIds executing SQL: {SqlStatement}", x);
                }
                return new List<int>();
            }
        }
        public SurveyPermission GetBySurveyId(int id)
        {
            try
            {
                lock (locker)
                {
                    // .Value throws when the session has no user group; the outer try catches it,
                    // logs it and returns null.
                    SqlStatement = $"Select * From {nameof(SurveyPermission)} Where {nameof(SurveyPermission.UserGroupId)} = {SqlUoW.Sessions.UserGroupId.Value}" +
                                   $" And {nameof(SurveyPermission.CompanyId)} = {SqlUoW.Sessions.CompanyId}" +
                                   $" And {nameof(SurveyPermission.MasterSurveyId)} = {id}";
                    return Database.Query<SurveyPermission>(SqlStatement).FirstOrDefault();
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog($"Exception in SqlSurveyPermissionRepository method GetBySurveyId executing SQL: {SqlStatement}", x);
            }
            return null;
        }
        public void AddSurveyPermissions(List<SurveyPermissionDTO> permissions) 
        {
            try
            {
                // GetUserSurveyPermissions takes the lock on its own, and the merge lists are
                // built outside the lock; only the writes below hold it.
                var data = GetUserSurveyPermissions();
                // An incoming SurveyId is matched against the stored MasterSurveyId; e.g. an
                // incoming id of 12 updates the stored row whose MasterSurveyId is 12.
                var updates = permissions.Join(data,
                    p => p.SurveyId,
                    c => c.MasterSurveyId,
                    (p, c) => { c.UpdatePermission(p); return c; }).ToList();
                // New rows take the session's user group and company; .Value throws when there is
                // no user group, and the catch logs it before anything is written.
                var inserts = permissions.Where(p => !updates.Select(u => u.MasterSurveyId).Contains(p.SurveyId)).
                    Select(p => new SurveyPermission(p, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();

                lock(locker)
                { 
                    Database.InsertAll(inserts);
                    Database.UpdateAll(updates);
                }
            }
            catch (Exception x)
            {
                SqlUoW.Logs.AddLog("Exception in SqlSurveyPermissionRepository method AddSurveyPermissions", x);
            }
        }
    }
}
