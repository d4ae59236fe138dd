/*
 * Stores per-module create, read, update and delete flags for the session's user group and
 * company. Every statement filters on those two session ids, so other sessions' rows are neither
 * read nor changed. AddModulePermissions reads the stored rows through GetAll, updates those whose
 * module id matches and inserts the rest. DeletePermissionNotInListOfModules removes rows for
 * modules outside a given list. Each method holds the shared lock and logs exceptions, returning
 * an empty list, null or nothing instead of throwing.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;

#endregion

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlModulePermissionRepository : SQLiteDatabaseBase, ISqlModulePermissionRepository
    {
        /// <summary>
        /// The lock every repository shares, so permission calls never overlap other database work.
        /// </summary>
        private static object locker = DatabaseLocker;

        /// <summary>
        /// Overrides the base GetAll so that results are limited to the current session's group and
        /// company.
        /// </summary>
        public override List<T> GetAll<T>()
        {
            lock (locker)
                try
                {
                    SqlStatement = $"select * from ModulePermission where UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";

                    return Database.Query<T>(SqlStatement);
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlModulePermissionRepository method GetAll executing SQL: {SqlStatement}", ex);
                }

            return new List<T>();
        }

        public ModulePermission GetByModuleId(int moduleId)
        {
            lock (locker)
                try
                {
                    SqlStatement = $"select * from ModulePermission where ModuleId = {moduleId} and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";

                    // Yields null when this session has no permission row for the module.
                    return Database.Query<ModulePermission>(SqlStatement).FirstOrDefault();
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlModulePermissionRepository method GetByModuleId executing SQL: {SqlStatement}", ex);
                }

            return null;
        }

        public void DeletePermissionNotInListOfModules(List<int> moduleIds)
        {
            lock (locker)
                try
                {
                    // Module ids are joined with commas: [3, 7] gives "not in (3,7)", which
                    // removes the rows for every other module in this group and company.
                    SqlStatement = $"delete from ModulePermission where ModuleId not in ({string.Join(",", moduleIds)}) and UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";

                    Database.Query<ModulePermission>(SqlStatement);
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlModulePermissionRepository method DeletePermissionNotInListOfModules executing SQL: {SqlStatement}", ex);
                }
        }

        public List<int> GetModuleIdForUser()
        {
            lock (locker)
                try
                {
                    SqlStatement = $"select ModuleId from ModulePermission where UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId}";

                    return Database.Query<ModulePermission>(SqlStatement).Select(x => x.ModuleId).ToList();
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog($"Exception in SqlModulePermissionRepository method GetModuleIdForUser executing SQL: {SqlStatement}", ex);
                }

            return new List<int>();
        }

        public void AddModulePermissions(List<ModulePermissionDTO> permissions)
        {
            lock (locker)
                try
                {
                    // Calling GetAll here takes the lock again on the same thread, which the C#
                    // lock statement allows.
                    var current = GetAll<ModulePermission>();

                    // Matches on ModuleId only and copies the four flags onto the stored rows.
                    // Duplicate module ids in the input mutate the same row, so the last flags
                    // win.
                    var updates = permissions.Join(current, p => p.ModuleId,
                            c => c.ModuleId, (p, c) =>
                            {
                                c.Create = p.Create;
                                c.Delete = p.Delete;
                                c.Read = p.Read;
                                c.Update = p.Update;
                                return c;
                            })
                        .ToList();

                    // Unmatched permissions become new rows tagged with the session's group and
                    // company. UserGroupId.Value throws if the session has no group, and the catch
                    // below logs it.
                    var inserts = permissions.Where(p => !updates.Select(u => u.ModuleId).Contains(p.ModuleId))
                        .Select(p => new ModulePermission()
                        {
                            Create = p.Create,
                            Delete = p.Delete,
                            ModuleId = p.ModuleId,
                            Read = p.Read,
                            Update = p.Update,
                            UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                            CompanyId = SqlUoW.Sessions.CompanyId
                        }).ToList();

                    // Inserts and updates commit in separate transactions, so a failed update
                    // leaves the inserts stored.
                    Database.InsertAll(inserts, runInTransaction: true);
                    Database.UpdateAll(updates, runInTransaction: true);
                }
                catch (System.Exception ex)
                {
                    SqlUoW.Logs.AddLog($"BASS  Exception in SqlModulePermissionRepository method AddModulePermissions", ex);
                }
        }
    }
}
