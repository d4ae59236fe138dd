/*
 * Keeps a search index of module attribute text for the current session and queries it.
 * LoadSearchAttributes adds or updates one row per content and attribute pair, scoped to the
 * session's user group and company. Search matches those rows by substring and returns paged
 * content ids. Both methods hold the shared database lock and log exceptions instead of throwing
 * them.
 */
#region namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using SQLite;

#endregion

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlModuleAttributeSearchRepository : SQLiteDatabaseBase, ISqlModuleAttributeSearchRepository
    {
        /// <summary>
        /// Aliases the base class DatabaseLocker, so this repository's calls never overlap other
        /// database work.
        /// </summary>
        private static object locker = DatabaseLocker;

        public void LoadSearchAttributes(List<ModuleAttributeContentDTO> searchAttributeContents, int moduleId)
        {
            lock (locker)
                try
                {
                    // Only this module's rows for the session's group and company are loaded, so
                    // the matching below never touches another session's entries.
                    var current = Database.Table<ModuleAttributeSearch>()
                        .Where(x => x.ModuleId == moduleId && x.UserGroupId == SqlUoW.Sessions.UserGroupId &&
                                    x.CompanyId == SqlUoW.Sessions.CompanyId)
                        .ToList();

                    // Matches on both content and attribute id and overwrites Value in place with
                    // the first varchar value. If there is none, the stored value is kept.
                    // Duplicate pairs in the input mutate the same row, so the last one wins.
                    var updates = searchAttributeContents.Join(current, sac => new {sac.ModuleContentId, sac.ModuleAttributeId},
                        c => new {c.ModuleContentId, c.ModuleAttributeId}, (sac, c) =>
                        {
                            if (sac.ModuleAttributeContentVarchars.FirstOrDefault() != null)
                                c.Value = sac.ModuleAttributeContentVarchars.FirstOrDefault().Value;

                            return c;
                        }).ToList();

                    // Pairs with no stored row become new rows. UserGroupId.Value throws if the
                    // session has no group, and the catch logs it.
                    var inserts = searchAttributeContents.Where(sac => !updates.Any(u => u.ModuleContentId == sac.ModuleContentId && u.ModuleAttributeId == sac.ModuleAttributeId))
                        .Select(sac => new ModuleAttributeSearch()
                        {
                            CompanyId = SqlUoW.Sessions.CompanyId,
                            ModuleContentId = sac.ModuleContentId,
                            ModuleId = moduleId,
                            ModuleAttributeId = sac.ModuleAttributeId,
                            UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                            Value = sac.ModuleAttributeContentVarchars.FirstOrDefault()?.Value
                        }).ToList();

                    // Inserts and updates commit in separate transactions, so a failed update
                    // leaves the inserts in place.
                    Database.InsertAll(inserts, runInTransaction: true);

                    Database.UpdateAll(updates, runInTransaction: true);

                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlModuleAttributeSearchRepository method LoadSearchAttributes", ex);
                }
        }

        public List<int> Search(int moduleId, string searchString, int page, int pageSize)
        {
            lock (locker)
                try
                {
                    // Page is zero-based: page 2 with pageSize 20 skips 40 ids and returns at most
                    // 20. The search text is bound to the placeholder inside % wildcards, so it
                    // matches anywhere in the value.
                    SqlStatement =
                        $"select Distinct ModuleContentId from ModuleAttributeSearch where value like ? and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} And ModuleId = {moduleId} Limit {page * pageSize}, {pageSize}";

                    return Database.Query<ModuleAttributeSearch>(SqlStatement, $"%{searchString}%")
                        .Select(x => x.ModuleContentId)
                        .ToList();
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlModuleAttributeSearchRepository method Search executing SQL:  " + SqlStatement, ex);
                }

            return new List<int>();
        }



    }
}
