/*
 * Reads and writes global setting rows in the local SQLite table, always limited to the current
 * session's company id. GetGlobalSettings and GetGlobalSettingByName read them, AddGlobalSettings
 * merges incoming DTOs into the stored rows, and DeleteGlobalSettingsNotInList removes stored rows
 * the incoming list no longer holds. Every method holds the static locker while it touches the
 * database. Exceptions are logged through SqlUoW.Logs and never rethrown, so callers get an empty
 * list, null or no change instead.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlGlobalSettingRepository : SQLiteDatabaseBase, ISqlGlobalSettingRepository
    {
        /// <summary>
        /// Set once per class from DatabaseLocker, and every method of this class locks on it.
        /// </summary>
        static object locker = DatabaseLocker;

        public List<GlobalSetting> GetGlobalSettings()
        {
            lock (locker)
            {
                try
                {
                    // The company id is written into the SQL text itself, so the query only
                    // returns rows for the company of the current session.
                    SqlStatement = $"select * from {nameof(GlobalSetting)} where {nameof(GlobalSetting.CompanyId)} = {SqlUoW.Sessions.CompanyId}";
                    return Database.Query<GlobalSetting>(SqlStatement);
                }
                catch (Exception x)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlGlobalSettingRepository method GetGlobalSettings executing SQL: {SqlStatement}", x);
                    return new List<GlobalSetting>();
                }
            }
        }
        public GlobalSetting GetGlobalSettingByName(string name)
        {
            lock (locker)
            {
                try
                {
                    SqlStatement = $"select * from {nameof(GlobalSetting)} where {nameof(GlobalSetting.Name)} = ? and {nameof(GlobalSetting.CompanyId)} = {SqlUoW.Sessions.CompanyId}";
                    // The name is bound as a parameter; a null name is sent as an empty string,
                    // and FirstOrDefault gives null when no row matches.
                    return Database.Query<GlobalSetting>(SqlStatement, name ?? string.Empty).FirstOrDefault();
                }
                catch (Exception x)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlGlobalSettingRepository method GetGlobalSettings executing SQL: {SqlStatement}", x);
                }
                // Only reached after an exception, so callers see null both for a missing setting
                // and for a failed query.
                return null;
            }
        }
        public void AddGlobalSettings(List<GlobalSettingDTO> globalSettings)
        {
            lock (locker)
            {
                try
                {
                    // GetGlobalSettings takes the same lock again on this thread, which works
                    // because C# locks are re-entrant.
                    var data = GetGlobalSettings();
                    // Stored rows whose GlobalSettingId matches an incoming DTO are changed in
                    // memory by UpdateGlobalSetting; e.g. incoming ids {1,2} against stored {2,3}
                    // update row 2, insert 1 and leave 3 untouched.
                    var updates = globalSettings.Join(data,
                        p => p.GlobalSettingId,
                        c => c.GlobalSettingId,
                        (p,c) => { c.UpdateGlobalSetting(p); return c; }).ToList();
                    // Incoming settings with no stored match become new rows tagged with the
                    // session's company id.
                    var inserts = globalSettings.Where(p => !updates.Select(u => u.GlobalSettingId).Contains(p.GlobalSettingId)).
                        Select(p => new GlobalSetting(p, SqlUoW.Sessions.CompanyId)).ToList();

                    Database.InsertAll(inserts);
                    Database.UpdateAll(updates);
                }
                catch (Exception x)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlGlobalSettingRepository AddGlobalSettings", x);
                }
            }
        }
        public void DeleteGlobalSettingsNotInList(List<GlobalSettingDTO> globalSettings)
        {
            lock (locker)
            {
                try
                {
                    // Matching is by GlobalSettingGuid, not by id, and an empty incoming list
                    // deletes all of the company's settings; if the read fails it returns an empty
                    // list and nothing is deleted.
                    foreach (var x in GetGlobalSettings().Where(x => !globalSettings.Select(y => y.GlobalSettingGuid).Contains(x.GlobalSettingGuid)
                                                                                 && x.CompanyId == SqlUoW.Sessions.CompanyId).ToList())
                    {
                        Database.Delete(x);
                    }
                }
                catch (Exception x)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlGlobalSettingRepository DeleteGlobalSettingsNotInList", x);
                }
            }
        }
    }
}
