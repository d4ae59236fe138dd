/*
 * Stores and lists the modules a user opened recently, scoped to the company and user group of the
 * current session. Saving first deletes any stored rows for the incoming ids and then inserts
 * fresh ones, so an id saved again replaces its older row and Created time. Reading joins those
 * rows back to ModuleContent and deserializes each stored JSON Data payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using Newtonsoft.Json;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlRecentModuleContentRepository : SQLiteDatabaseBase, ISqlRecentModuleContentRepository
    {
        public static object locker = DatabaseLocker;
        public void SaveRecentModuleContent(IList<MobileRecentModuleContent> recentModuleContent, bool doSync = false)
        {
            lock (locker)
            {
                try
                {
                    // The delete must run before the inserts; in the reverse order it would remove
                    // the rows just added for the same ids.
                    CleanTable(recentModuleContent);

                    foreach (var r in recentModuleContent)
                    {
                        SqlUoW.RecentModuleContents.Add(new RecentModuleContent()
                        {
                            CompanyId = SqlUoW.Sessions.CompanyId,
                            ModuleContentId = r.ModuleContentId,
                            UserGroupId = SqlUoW.Sessions.UserGroupId.GetValueOrDefault(),
                            Created = r.Created,
                            DoSync = doSync
                        });
                    }
                }
                catch (Exception e)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlRecentModuleContentRepository method SaveRecentModuleContent", e);
                }
            }
        }

        public List<ModuleContentHydratedDTO> GetRecentModuleContent(int maxList = 10)
        {
            try
            {
                // Any failure, including a session with no user group where .Value throws, is
                // caught below and gives an empty list.
                lock (locker)
                {
                    SqlStatement =
                        $"select mc.* from moduleContent mc join RecentModuleContent rmc on mc.ModuleContentId = rmc.ModuleContentId and mc.UserGroupId = rmc.UserGroupId and mc.CompanyId = rmc.CompanyId where mc.UserGroupId = {SqlUoW.Sessions.UserGroupId.Value} and mc.CompanyId = {SqlUoW.Sessions.CompanyId} order by rmc.Created desc";
                    // Rows come newest first, and Take keeps at most maxList of them, ten by
                    // default.
                    var tempRecents = Database.Query<Tables.ModuleContent>(SqlStatement).Distinct().Take(maxList).ToList();
                    if (tempRecents.Any())
                    {
                        return tempRecents.Select(x => JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(x.Data))
                            .ToList();
                    }
                    return new List<ModuleContentHydratedDTO>();
                }
            }
            catch (Exception e)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method GetByModuleContentId executing SQL: " + SqlStatement,
                    e);
            }
            return new List<ModuleContentHydratedDTO>();

        }

        private void CleanTable(IList<MobileRecentModuleContent> recentModuleContent)
        {
            try
            {
                // Builds a comma-separated id list for the IN clause; for example, ids 4, 9 and 12
                // give in (4,9,12).
                var temp = recentModuleContent.Select(x => x.ModuleContentId);
                var sql =
                    $"delete from RecentModuleContent where UserGroupId = {SqlUoW.Sessions.UserGroupId.Value} and CompanyId = {SqlUoW.Sessions.CompanyId} and ModuleContentId in ({string.Join(",",temp)})";
                Database.Execute(sql);

            }
            catch (Exception e)
            {
                // The exception is logged here and not rethrown, so the caller goes on to insert
                // even when the delete fails.
                SqlUoW.Logs.AddLog("Exception in SqlRecentModuleContentRepository method SaveRecentModuleContent", e);
            }
        }
    }
}
