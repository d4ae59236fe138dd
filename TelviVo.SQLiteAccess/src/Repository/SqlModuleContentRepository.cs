/*
 * Keeps module content for the current session's user group and company in a local SQLite store,
 * with each ModuleContent row carrying a hydrated DTO as JSON in its Data column. Reads query rows
 * and deserialize Data back into DTOs. Writes serialize DTOs, split them into inserts and updates,
 * and then rebuild mobile search rows through SqlUoW.ModuleAttributeSearchs. Links between items
 * live in ModuleContentModuleContent and are read in both directions. SqlStatement holds the last
 * built query so catch blocks can log it, and most failures are logged and turned into empty or
 * default results.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlModuleContentRepository : SQLiteDatabaseBase, ISqlModuleContentRepository
    {
        /// <summary>
        /// The static field takes the object held by the base class's DatabaseLocker, so every lock
        /// block here serializes against any other code that locks that same object.
        /// </summary>
        private static object locker = DatabaseLocker;

        /// <summary>
        /// Returns true only when a row with this id exists for the session's group and company; a
        /// thrown query also ends in false, because the catch falls through to the final return.
        /// </summary>
        public bool ModuleContentIsCached(int moduleContentId)
        {
            try
            {
                lock (locker)
                {
                    // SqlStatement is set before the query runs so that the catch block can put
                    // the failing statement text into the log.
                    this.SqlStatement = string.Format(@"select * from ModuleContent where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    return Database.Query<ModuleContent>(SqlStatement).FirstOrDefault() != null;
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method ModuleContentIsCached executing SQL: " + this.SqlStatement, ex);
            }
            return false;
        }

        /// <summary>
        /// The ids are comma-joined into the IN clause, so [3, 7] gives "ModuleId in (3,7)"; only
        /// rows of the session's group and company are removed.
        /// </summary>
        public void DeleteModuleContentByModuleIds(List<int> moduleIds)
        {
            try
            {
                lock (locker)
                {
                    this.SqlStatement = string.Format(@"delete from ModuleContent where ModuleId in ({0}) and UserGroupId = {1} and CompanyId = {2}", String.Join(",", moduleIds), SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    // The delete statement is sent through Query, and the list it returns is not
                    // used.
                    Database.Query<ModuleContent>(SqlStatement);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method DeleteModuleContentByModuleIds executing SQL: " + this.SqlStatement, ex);
            }
        }

        /// <summary>
        /// Loads every row for the session's group and company and deserializes each row's Data
        /// into a DTO, keeping row order.
        /// </summary>
        public List<ModuleContentHydratedDTO> GetModuleContentForUser()
        {
            var returnModuleContents = new List<ModuleContentHydratedDTO>();

            try
            {
                List<ModuleContent> moduleContents;

                // Only the query holds the lock; the rows are materialized with ToList first, so
                // deserialization runs after the lock is released.
                lock (locker)
                {
                    this.SqlStatement = string.Format(@"select * from ModuleContent where UserGroupId = {0} and CompanyId = {1}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    moduleContents = Database.Query<ModuleContent>(SqlStatement).ToList();
                }

                // If any row's JSON fails to deserialize, the catch drops the DTOs gathered so far
                // and the method returns an empty list.
                foreach (ModuleContent moduleContent in moduleContents)
                {
                    var deserializedModuleContents = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(moduleContent.Data);
                    returnModuleContents.Add(deserializedModuleContents);
                }

                return returnModuleContents;
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method GetModuleContentForUser executing SQL: " + this.SqlStatement, ex);
            }

            return new List<ModuleContentHydratedDTO>();
        }

        /// <summary>
        /// Ids with no row for the session's group and company are simply missing from the result,
        /// so it can be shorter than the input list.
        /// </summary>
        public List<ModuleContentHydratedDTO> GetByModuleContentIds(List<int> moduleContentIds)
        {
            try
            {
                lock (locker)
                {
                    this.SqlStatement =
                        string.Format(
                            @"Select * From ModuleContent where ModuleContentId in ({0}) and UserGroupId = {1} and CompanyId = {2}",
                            String.Join(",",moduleContentIds),
                            SqlUoW.Sessions.UserGroupId, 
                            SqlUoW.Sessions.CompanyId);

                    // ToList forces the whole Select while the lock is held, so here
                    // deserialization happens inside the lock.
                    var moduleContentList =
                        Database.Query<ModuleContent>(SqlStatement).Select(x => JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(x.Data)).ToList();

                    return moduleContentList;
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method GetByModuleContentIds executing SQL: " + this.SqlStatement, ex);
            }

            return new List<ModuleContentHydratedDTO>();
        }

        /// <summary>
        /// Returns the raw row, not a DTO: null when nothing matches, because of FirstOrDefault,
        /// but a new empty ModuleContent when the query throws.
        /// </summary>
        public ModuleContent GetByModuleContentId(int moduleContentId)
        {
            try
            {
                lock (locker)
                {
                    this.SqlStatement =
                        string.Format(
                            @"select * from ModuleContent where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}",
                            moduleContentId,
                            SqlUoW.Sessions.UserGroupId,
                            SqlUoW.Sessions.CompanyId);

                    return Database.Query<ModuleContent>(SqlStatement).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method GetByModuleContentId executing SQL: " + this.SqlStatement, ex);
            }

            return new ModuleContent();
        }

        /// <summary>
        /// For each item, links its ModuleContentId on the left to each related id on the right
        /// under its ModuleModuleId, skipping links already stored and pairs already queued, then
        /// writes all new links at once.
        /// </summary>
        public void SaveRelationShips(List<ModuleModuleRelatedModuleContentDTO> relatedItems)
        {
            // An empty list returns before any query is built or run.
            if (relatedItems.Count == 0)
            {
                return;
            }

            var insertItems = new List<ModuleContentModuleContent>();

            try
            {
                foreach (var related in relatedItems)
                {
                    List<int> currentRightIds;

                    // The lookup of existing links is locked, and so is the one InsertAll after
                    // the loop.
                    lock (locker)
                    {
                        // Existing links are matched only with this item on the left.
                        // UserGroupId.Value throws InvalidOperationException when the session has
                        // no group, and the outer catch logs that.
                        currentRightIds =
                            Database.Query<ModuleContentModuleContent>(
                                string.Format(@"select * from  ModuleContentModuleContent where LeftModuleContentId = {0} and RightModuleContentId in ({1}) and ModuleModuleId = {2} and UserGroupId = {3} and CompanyId = {4}",
                               related.ModuleContentId,
                               String.Join(",", related.RelatedModuleContents.Select(x => x.ModuleContentId)),
                               related.ModuleModuleId,
                               SqlUoW.Sessions.UserGroupId.Value,
                               SqlUoW.Sessions.CompanyId))
                               .Select(x => x.RightModuleContentId).ToList();
                    }

                    // The filter is deferred and runs in the foreach; for related ids 4, 5 and 6
                    // with 5 already stored, only 4 and 6 come out.
                    var relatedIdsToAdd =
                        related.RelatedModuleContents.Select(x => x.ModuleContentId)
                            .Where(x => !currentRightIds.Contains(x));

                    foreach (var id in relatedIdsToAdd)
                    {
                        // The in-batch check compares only the left and right ids, so a second
                        // item repeating that pair under another ModuleModuleId adds nothing.
                        if (!insertItems.Any(x => x.LeftModuleContentId == related.ModuleContentId && x.RightModuleContentId == id))
                        {
                            insertItems.Add(new ModuleContentModuleContent
                            {
                                LeftModuleContentId = related.ModuleContentId,
                                RightModuleContentId = id,
                                ModuleModuleId = related.ModuleModuleId,
                                CompanyId = SqlUoW.Sessions.CompanyId,
                                UserGroupId = SqlUoW.Sessions.UserGroupId.Value
                            });
                        }
                    }
                }

                lock (locker)
                {
                    // Passing true makes sqlite-net run the inserts in one transaction; a failure
                    // is only logged, and the caller gets no signal.
                    Database.InsertAll(insertItems, true);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method SaveRelationShips", ex);
            }
        }

        /// <summary>
        /// Gathers ids linked to this item under the given ModuleModuleId from both sides, taking
        /// the right ids where it is left and the left ids where it is right, then loads and
        /// deserializes those rows. Each query has its own try, so a failed lookup only drops its
        /// share of ids.
        /// </summary>
        public List<ModuleContentHydratedDTO> GetRelatedModuleContentForModuleContentId(int moduleContentId, int moduleModuleId)
        {
            List<int> moduleContentIds = new List<int>();
            var returnModuleContents = new List<ModuleContentHydratedDTO>();

            // One lock covers all three queries and the deserialization; the JSON step sits
            // outside every try, so a bad Data value throws to the caller.
            lock (locker)
            {
                try
                {
                    this.SqlStatement = string.Format(@"select * from ModuleContentModuleContent where LeftModuleContentId = {0} and UserGroupid = {1} and CompanyId = {2} and ModuleModuleId = {3}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, moduleModuleId);

                    moduleContentIds.AddRange(Database.Query<ModuleContentModuleContent>(SqlStatement).Select(x => x.RightModuleContentId).Distinct().ToList());
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog(
                        "Exception in SqlModuleContentRepository method GetRelatedModuleContentForModuleContentId executing SQL: " + this.SqlStatement, ex);
                }

                try
                {
                    this.SqlStatement = string.Format(@"select * from ModuleContentModuleContent where RightModuleContentId = {0} and UserGroupid = {1} and CompanyId = {2} and ModuleModuleId = {3}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, moduleModuleId);

                    moduleContentIds.AddRange(Database.Query<ModuleContentModuleContent>(SqlStatement).Select(x => x.LeftModuleContentId).Distinct().ToList());
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog(
                        "Exception in SqlModuleContentRepository method GetRelatedModuleContentForModuleContentId executing SQL: " + this.SqlStatement, ex);
                }

                List<ModuleContent> moduleContents;

                try
                {
                    // Distinct removes ids found on both sides, so left ids [9] and right ids [9,
                    // 12] give "in (9,12)".
                    this.SqlStatement = string.Format(@"select * from ModuleContent where ModuleContentId in ({0}) and UserGroupId = {1} and CompanyId = {2}", String.Join(",", moduleContentIds.Distinct()), SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    moduleContents = Database.Query<ModuleContent>(SqlStatement).ToList();
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog(
                        "Exception in SqlModuleContentRepository method GetRelatedModuleContentForModuleContentId executing SQL: " + this.SqlStatement, ex);

                    // After a failed content query the empty list lets the method still return an
                    // empty result instead of throwing.
                    moduleContents = new List<ModuleContent>();
                }

                foreach (ModuleContent moduleContent in moduleContents)
                {
                    var deserializedModuleContents = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(moduleContent.Data);
                    returnModuleContents.Add(deserializedModuleContents);
                }
            }

            return returnModuleContents;
        }

        /// <summary>
        /// Upserts the DTOs: one whose ModuleContentId already has a row gets that row's Data
        /// replaced with fresh JSON, and any other becomes a new row built from the session's ids
        /// and the isCached flag. Search attributes are rebuilt for the same DTOs afterwards.
        /// </summary>
        public void AddModuleContents(List<ModuleContentHydratedDTO> moduleContents, bool isCached = false)
        {
            try
            {
                // All rows of the session's group and company are loaded without the lock and
                // matched in memory.
                List<ModuleContent> updates =
                    Database.Table<ModuleContent>()
                    .Where(
                        x =>
                            x.UserGroupId == SqlUoW.Sessions.UserGroupId &&
                            x.CompanyId == SqlUoW.Sessions.CompanyId).ToList();

                var updateItems =
                    (from mc in moduleContents
                        join c in updates on mc.ModuleContentId equals c.ModuleContentId
                        select
                        new
                        {
                            moduleContent = mc,
                            update = c
                        }).Select(x =>
                        {
                            // The Select changes the loaded row in place; only Data is replaced,
                            // so an updated row keeps its stored IsCached value and isCached
                            // applies to inserts alone.
                            x.update.Data = JsonConvert.SerializeObject(x.moduleContent);
                            return x.update;
                        }).ToList();

                // For stored ids 1 and 2 and incoming ids 2 and 3, id 2 becomes an update and id 3
                // an insert.
                var insertItems = moduleContents.Where(mc => !updates.Select(u => u.ModuleContentId).Contains(mc.ModuleContentId))
                    .Select(mc => new ModuleContent(mc, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId, isCached)).ToList();

                // Both writes share one lock, and each passes true so sqlite-net runs it inside
                // its own transaction.
                lock (locker)
                {
                    Database.InsertAll(insertItems, true);
                    Database.UpdateAll(updateItems, true);
                }

                // This runs outside the lock, and its failures are caught and logged inside
                // LoadSearchAttributes itself.
                LoadSearchAttributes(moduleContents);
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method AddModuleContents", ex);
            }
        }

        /// <summary>
        /// Deletes content rows whose ids are not in the list, then search rows for ids not kept.
        /// Rows flagged IsCached survive the first delete, and their ids join the keep list before
        /// the second, so for keep [1, 2] and cached row 5 the search rows of 1, 2 and 5 remain.
        /// </summary>
        public void DeleteModuleContentsNotInList(List<int> moduleContentIds)
        {
            try
            {
                lock (locker)
                {
                    this.SqlStatement = string.Format(@"Delete From ModuleContent Where IsCached = 0 And UserGroupId = {0} And CompanyId = {1} And ModuleContentId not in ({2})", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, String.Join(",", moduleContentIds));

                    Database.Query<ModuleContent>(SqlStatement);

                    this.SqlStatement = string.Format(@"Select * From ModuleContent where IsCached = 1 and UserGroupId = {0} and CompanyId = {1}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    var cachedModuleContentIds = Database.Query<ModuleContent>(this.SqlStatement).Select(x => x.ModuleContentId).Distinct().ToList();

                    // AddRange changes the caller's list, which afterwards also holds the cached
                    // ids.
                    moduleContentIds.AddRange(cachedModuleContentIds);

                    this.SqlStatement = string.Format(@"Delete from ModuleAttributeSearch where UserGroupId = {0} and CompanyId = {1} and ModuleContentId not in ({2})", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, String.Join(",", moduleContentIds));

                    Database.Query<ModuleAttributeSearch>(this.SqlStatement);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method DeleteModuleContentsNotInList executing SQL: " + this.SqlStatement, ex);
            }
        }

        /// <summary>
        /// For each distinct ModuleId, keeps the attribute contents whose attribute is flagged
        /// IsMobileSearch for that module and passes them with the module id to the search
        /// repository. Contents are pooled from all DTOs, so the filter goes by attribute id alone.
        /// </summary>
        public void LoadSearchAttributes(List<ModuleContentHydratedDTO> moduleContents)
        {
            try
            {
                var moduleIds = moduleContents.Select(x => x.ModuleId).Distinct().ToList();

                var allattributeContent = moduleContents.SelectMany(x => x.ModuleAttributeContents).ToList();

                foreach (int moduleId in moduleIds)
                {
                    // Module attributes are fetched once per distinct module id.
                    var mobileSearchAttributes =
                        SqlUoW.Modules.GetAllModuleAttributes(moduleId).Where(x => x.IsMobileSearch).ToList();

                    var moduleAttributeContents =
                        allattributeContent.Where(
                            mac => mobileSearchAttributes.Select(msa => msa.ModuleAttributeId).Contains(mac.ModuleAttributeId)).ToList();

                    SqlUoW.ModuleAttributeSearchs.LoadSearchAttributes(moduleAttributeContents, moduleId);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method LoadSearchAttributes", ex);
            }
        }

        /// <summary>
        /// Removes one content item, then its search rows, then its survey instances, all for the
        /// session's group and company and under one lock. If a statement throws, the later ones do
        /// not run and the earlier deletes stay in place.
        /// </summary>
        public void DeleteModuleContent(int moduleContentId)
        {
            try
            {
                lock (locker)
                {
                    this.SqlStatement = string.Format(@"delete from ModuleContent where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    Database.Query<ModuleContent>(SqlStatement);

                    this.SqlStatement = string.Format(@"delete from ModuleAttributeSearch where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    Database.Query<ModuleAttributeSearch>(SqlStatement);

                    this.SqlStatement = string.Format(@"delete from SurveyInstance where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);

                    Database.Query<SurveyInstance>(SqlStatement);
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog(
                    "Exception in SqlModuleContentRepository method DeleteModuleContentsNotInList executing SQL: " + this.SqlStatement, ex);
            }
        }
    }
}
