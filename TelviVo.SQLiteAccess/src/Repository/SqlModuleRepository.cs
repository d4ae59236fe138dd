/*
 * Reads and writes locally cached module definitions in SQLite, and every query is limited to the
 * current session's UserGroupId and CompanyId. Each module row keeps its whole hydrated DTO as
 * JSON in Data, so reads deserialize it and SaveModules serializes it back, while a few flag
 * columns are read or written directly. Every public method takes the shared static locker. Each
 * builds its SQL by interpolation into the inherited SqlStatement field, so the catch block can
 * log the exact statement. Any exception is logged through SqlUoW.Logs and swallowed, and the
 * method returns an empty or default result. Permissions, module contents and bookmarks are
 * reached through other repositories on SqlUoW.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using SQLite;
using System;


namespace TelviVo.SQLiteAccess.Repository
{
   public class SqlModuleRepository : SQLiteDatabaseBase, ISqlModuleRepository
    {
        /// <summary>
        /// Static, so every instance of this repository shares the one object taken from
        /// DatabaseLocker when the type is initialized.
        /// </summary>
        private static object locker = DatabaseLocker;
        /// <summary>
        /// Removes cached modules the user no longer has rights to. It finds rows in scope whose
        /// ModuleId is not among the permitted ids, deletes their module content first and then
        /// deletes the module rows. Example: permitted {1, 4} and cached {1, 2, 4} give
        /// deleteModuleIds [2].
        /// </summary>
        public void DeleteModulesWithNoUserRights()
        {
            lock (locker)
            {
                try
                {
                    var AllowedAccessModuleIds = SqlUoW.ModulePermissions.GetModuleIdForUser();
                    SqlStatement =
                        $"select * from module where moduleId not in ({string.Join(", ", AllowedAccessModuleIds)}) and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                    var deleteModuleIds = Database.Query<Module>(SqlStatement).Select(x => x.ModuleId).ToList();
                    // When nothing matched, neither the content repository nor the delete
                    // statement is called.
                    if (deleteModuleIds.Count > 0)
                    {
                        SqlUoW.ModuleContents.DeleteModuleContentByModuleIds(deleteModuleIds);
                        SqlStatement =
                            $"delete from module where moduleId in ({string.Join(", ", deleteModuleIds)}) and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                        Database.Query<Module>(SqlStatement);
                    }
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method DeleteModulesWithNoUserRights executing SQL: " + SqlStatement, ex);
                }
            }
        }

        /// <summary>
        /// Returns the DTO stored as JSON in the matching row's Data. It returns null when no row
        /// matches in the session scope, or when the query or deserialization fails.
        /// </summary>
        public ModuleHydratedDTO GetHydratedModule(int moduleId)
        {
            lock (locker)
            {
                ModuleHydratedDTO module = null;
                try
                {
                    SqlStatement =
                        $"select * from Module where ModuleId = {moduleId} and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                    var result = Database.Query<Module>(SqlStatement).FirstOrDefault();
                    if (result != null)
                    {
                        module = JsonConvert.DeserializeObject<ModuleHydratedDTO>(result.Data);
                    }
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method GetHydratedModule executing SQL: " + SqlStatement, ex);
                    module = null;
                }
                return module;
            }
        }

        /// <summary>
        /// Ids are joined into the IN list, so [3, 7] becomes "In (3, 7)". Ids with no row in scope
        /// are simply absent, so the result can be shorter than moduleIds and need not follow its
        /// order.
        /// </summary>
        public List<ModuleHydratedDTO> GetHydratedModules(List<int> moduleIds)
        {
            lock (locker)
            {
                var hydratedModules = new List<ModuleHydratedDTO>();
                try
                {
                    SqlStatement =
                        $"Select * From Module Where ModuleId In ({string.Join(", ", moduleIds)}) And UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                    hydratedModules = Database.Query<Module>(SqlStatement).Select(m => JsonConvert.DeserializeObject<ModuleHydratedDTO>(m.Data)).ToList();
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method GetHydratedModules executing SQL: " + SqlStatement, ex);
                    // The assignment happens only after ToList finishes, so a single row whose
                    // JSON fails to parse yields an empty list rather than the rows read so far.
                    hydratedModules.Clear();
                } return hydratedModules;
            }
        }

        /// <summary>
        /// Upserts modules by ModuleId within the session scope and refreshes each module's tab
        /// flags in its permission row. doSync is written on both inserted and updated rows.
        /// </summary>
        public void SaveModules(List<ModuleHydratedDTO> modules, bool doSync = false)
        {
            lock (locker)
            {
                try
                {
                    var tabPermissions = new List<ModulePermission>();
                    foreach (var module in modules)
                    {
                        // Permission rows are prepared from each DTO's layouts before any write,
                        // but they are written last, after the module rows.
                        tabPermissions.Add(SetTabPermissions(module));
                    }
                    // Loads all cached rows for the scope once, so matching against the incoming
                    // modules happens in memory.
                    var cacheModules = Database.Table<Module>().Where(x =>
                        x.UserGroupId == SqlUoW.Sessions.UserGroupId &&
                        x.CompanyId == SqlUoW.Sessions.CompanyId).ToList();
                    // Inner join on ModuleId: each cached row that matches an incoming DTO gets
                    // the new JSON and doSync on that same object, and that object is what
                    // UpdateAll writes back.
                    var updates = modules.Join(cacheModules, m => m.Module.ModuleId, c => c.ModuleId,
                        (m, c) =>
                        {
                            c.DoSync = doSync;
                            c.Data = JsonConvert.SerializeObject(m);
                            return c;
                        }).ToList();
                    // Anything the join did not match becomes a new row, and a null session
                    // UserGroupId is stored as 0. Example: cached {1, 2} and incoming {2, 5}
                    // update 2, insert 5, and leave 1 untouched.
                    var inserts = modules.Where(m => !updates.Select(u => u.ModuleId).Contains(m.Module.ModuleId)).Select(m =>
                        new Module(m, SqlUoW.Sessions.UserGroupId ?? 0, SqlUoW.Sessions.CompanyId, doSync)).ToList();
                    Database.InsertAll(inserts);
                    Database.UpdateAll(updates);
                    Database.UpdateAll(tabPermissions);
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method SaveModules", ex);
                }
            }
        }

        /// <summary>
        /// Sets the three tab flags on the module's existing permission row according to whether
        /// any tab in any layout has the Related, Surveys or Module type. Taking locker again works
        /// because C# locks are reentrant for the thread already inside SaveModules. On failure it
        /// logs and returns null.
        /// </summary>
        private ModulePermission SetTabPermissions(ModuleHydratedDTO module)
        {
            lock (locker)
            {
                try
                {
                    var modulePermission = SqlUoW.ModulePermissions.GetByModuleId(module.Module.ModuleId);
                    modulePermission.RelatedTab = module.Module.ModuleLayouts.SelectMany(x => x.Tabs).Any(x => x.TabTypeId == (int)TabType.Related);
                    modulePermission.SurveyTab = module.Module.ModuleLayouts.SelectMany(x => x.Tabs).Any(x => x.TabTypeId == (int)TabType.Surveys);
                    modulePermission.SummaryTab = module.Module.ModuleLayouts.SelectMany(x => x.Tabs).Any(x => x.TabTypeId == (int)TabType.Module);
                    return modulePermission;
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method SetTabPermissions", ex);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the raw Module rows for the session scope, with Data still unparsed, or an empty
        /// list on failure.
        /// </summary>
        public List<Module> GetAllForUser()
        {
            lock (locker)
            {
                try
                {
                    SqlStatement =
                        $"select * from module where UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                    return Database.Query<Module>(SqlStatement);
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method GetAllForUser executing SQL: " + SqlStatement, ex);
                }
                return new List<Module>();
            }
        }

        /// <summary>
        /// Deserializes the whole DTO only to read Module.Name. When no row matches, dereferencing
        /// module throws, the exception is logged, and the initial value is returned.
        /// </summary>
        public string GetModuleName(int moduleId)
        {
            lock (locker)
            {
                var moduleName = "";
                try
                {
                    SqlStatement =
                        $"Select * From Module Where ModuleId = {moduleId} And UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";
                    var module = Database.Query<Module>(SqlStatement).FirstOrDefault();
                    moduleName = JsonConvert.DeserializeObject<ModuleHydratedDTO>(module.Data).Module.Name;
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method GetModuleName executing SQL: " + SqlStatement, ex);
                }
                return moduleName;
            }
        }

        /// <summary>
        /// Keeps only attributes that are active and not deleted, each reduced to five fields as a
        /// ModuleAttributeItem. A missing row or any failure gives an empty list.
        /// </summary>
        public List<ModuleAttributeItem> GetAllModuleAttributes(int moduleId)
        {
            lock (locker)
            {
                try
                {
                    SqlStatement =
                        $"select * from Module where ModuleId = {moduleId} and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                    var module = Database.Query<Module>(SqlStatement).FirstOrDefault();
                    if (module != null)
                    {
                        return JsonConvert.DeserializeObject<ModuleHydratedDTO>(module.Data).Module.ModuleAttributes.Where(x => !x.IsDeleted && x.IsActive)
                            .Select(x => new ModuleAttributeItem
                            {
                                FieldTypeId = x.FieldTypeId,
                                IsPrimaryAttribute = x.IsPrimaryAttribute,
                                ModuleAttributeId = x.ModuleAttributeId,
                                IsMobileSearch = x.IsMobileSearch,
                                IsRecordPermission = x.IsRecordPermission
                            }).ToList();
                    }
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method GetAllModuleAttributes executing SQL: " + SqlStatement, ex);
                }
                return new List<ModuleAttributeItem>();
            }
        }

        public bool GetFavoritesCardIsDisplayed(int moduleId)
        {
            lock (locker)
            {
                try
                {
                    // Only IsFavoriteDisplayed is selected. sqlite-net maps that column onto a
                    // Module and leaves its other properties at their defaults.
                    SqlStatement =
                        $"Select IsFavoriteDisplayed From Module Where UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId} And ModuleId = {moduleId}";
                    var module = Database.Query<Module>(SqlStatement).FirstOrDefault();
                    // A missing row yields false.
                    return module?.IsFavoriteDisplayed ?? false;
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method GetFavoritesCardIsDisplayed executing SQL: " + SqlStatement, ex);
                }
                return false;
            }
        }

        public int GetRowsToDisplayOnFavoritesCard(int moduleId)
        {
            lock (locker)
            {
                try
                {
                    // The same single-column read as above, here for the row count; it gives 0
                    // when no row matches.
                    SqlStatement =
                        $"Select FavoriteDisplayRowCount From Module Where UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId} And ModuleId = {moduleId}";
                    var module = Database.Query<Module>(SqlStatement).FirstOrDefault();
                    return module?.FavoriteDisplayRowCount ?? 0;
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository method GetRowsToDisplayOnFavoritesCard executing SQL: " + SqlStatement, ex);
                }
                return 0;
            }
        }

        public int GetRowsToDisplayOnPlacesNearMeCard(int moduleId)
        {
            lock (locker)
            {
                try
                {
                    // The count comes from the first Configuration row in the session scope rather
                    // than from the Module table.
                    SqlStatement =
                        $"Select * From Configuration Where UserGroupId = {SqlUoW.Sessions.UserGroupId} And CompanyId = {SqlUoW.Sessions.CompanyId}";

                    var config = Database.Query<Configuration>(SqlStatement).FirstOrDefault();
                    return config?.MapDisplayRows ?? 0;
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository:GetRowsToDisplayOnPlacesNearMeCard method executing SQL: " + SqlStatement,
                        ex);
                }
                return 0;
            }
        }

        /// <summary>
        /// Rebuilds the favorites flag from the user's bookmarks. With bookmarks {2, 9}, only
        /// modules 2 and 9 in scope end up with IsFavoriteDisplayed set.
        /// </summary>
        public void SetModuleCardOnOffFlag()
        {
            lock (locker)
            {
                try
                {
                    var bookmarkedModuleIds = SqlUoW.Bookmarks.GetModuleIdsForUserBookmarks();
                    // With no bookmarks, neither update runs, so the existing flags keep their
                    // values.
                    if (bookmarkedModuleIds.Count > 0)
                    {
                        // The clear must run before the set, because running them the other way
                        // round would leave every module cleared.
                        SqlStatement =
                            "update module set IsFavoriteDisplayed = 0 where UserGroupId = " +
                            $"{SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";
                        Database.Execute(SqlStatement);
                        SqlStatement =
                            "update module set IsFavoriteDisplayed = 1 where UserGroupId = " +
                            $"{SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and ModuleId in ({string.Join(",", bookmarkedModuleIds)})"
                            ;
                        Database.Execute(SqlStatement);
                    }
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlModuleRepository:SetModuleCardOnOffFlag method executing SQL: " + SqlStatement,
                        ex);
                }
            }
            SqlUoW.Bookmarks.GetModuleIdsForUserBookmarks();
        }
    }
}
