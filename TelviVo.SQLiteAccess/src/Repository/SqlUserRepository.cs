/*
 * Keeps a local cache of company users in the SQLite User table, with most lookups limited to the
 * CompanyId of the current session from SqlUoW.Sessions. AddUsers merges a server list of
 * UserGroup objects into the table: rows already present are updated in place and unknown ones are
 * inserted. The read methods catch every exception, log it together with the SQL text kept in
 * SqlStatement, and return a fallback value (MinValue, a placeholder user, null or an empty list)
 * instead of throwing. GetNamesForUserGroupIds and UpdateUserPassword run without the lock or a
 * try block.
 */
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataModel.Entities;

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TelviVo.SQLiteAccess.Repository
{
    /// <summary>
    /// Repository for all the User database functions.
    /// </summary>
    public class SqlUserRepository : SQLiteDatabaseBase, ISqlUserRepository
    {
        /// <summary>
        /// Done so that no more than one thread accesses to the database at the same time.
        /// This must be consistantly in every class using the database or it is still
        /// possible to get a lock errors on the database.
        /// </summary>
        private static object locker = DatabaseLocker;

        /// <summary>
        /// Get the last requested sync time from the server for this user
        /// </summary>
        /// <returns></returns>
        public DateTimeOffset GetLastSyncDateForUser()
        {
            try
            {
                // MinValue is the answer both when there is no session and when the user has no
                // row, so callers cannot tell these cases apart.
                var result = DateTimeOffset.MinValue;

                if(SqlUoW.Sessions.SessionExists())
                {
                    lock (locker)
                    {
                        // SqlStatement is stored in a shared member so the catch block can log the
                        // exact SQL that failed.
                        SqlStatement = string.Format("Select LastSyncDate From User Where UserGroupId = {0} And CompanyId = {1}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId); // Grab the last sync date for this user.

                        // No matching row, or a row with a null date, both give
                        // DateTimeOffset.MinValue through ?. and ??.
                        result = Database.Query<User>(SqlStatement).FirstOrDefault()?.LastSyncDate ?? DateTimeOffset.MinValue;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlUserRepository method GetLastSyncDateForUser executing SQL: " + SqlStatement, ex);
            }

            return DateTimeOffset.MinValue;
        }
        
        /// <summary>
        /// Gets a User User by the email
        /// </summary>
        /// <param name="email">The Email of the User</param>
        /// <param name="password">The Password of the User</param>
        /// <param name="companyId">The id of the company that the user belongs to.</param>
        /// <returns></returns>
        public User GetByEmailPassword(string email, string password, int companyId)
        {
            try
            {
                lock (locker)
                {
                    // This can only be used during login where there is no session.
                    SqlStatement = "Select * From User Where Email = ? COLLATE NOCASE And Password = ? And CompanyId = ?";
                    // The three values are bound to the ? placeholders in order. COLLATE NOCASE
                    // makes only the email comparison case-insensitive, while the password and the
                    // company id must match exactly.
                    var user = Database.Query<User>(SqlStatement, email, password, companyId).FirstOrDefault();

                    // This method never returns null: when nothing matches, it returns an unsaved
                    // User that carries only the given email and password, with every other field
                    // at its default.
                    if (user == null)
                    {
                        user = new User();
                        user.Email = email;
                        user.Password = password;
                    }

                    return user;
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlUserRepository method GetByEmailPassword executing SQL: " + SqlStatement, ex);
            }

            // An exception gives the same kind of unsaved placeholder user as a failed match.
            return new User() { Email = email, Password = password };
        }

        /// <summary>
        /// Gets an User user by the UserGroupId
        /// </summary>
        /// <param name="id">The UserGroupId of the user</param>
        /// <returns></returns>
        public User GetByUserGroupId(int id)
        {
            try
            {
                lock (locker)
                {
                    // The company always comes from the session, so the same id gives different
                    // users after a company switch; if nothing matches or an error occurs, the
                    // result is null.
                    SqlStatement = string.Format("select * from user where UserGroupId = {0} and CompanyId = {1}", id, SqlUoW.Sessions.CompanyId);
                    return Database.Query<User>(SqlStatement).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlUserRepository method GetByUserGroupId executing SQL: " + SqlStatement, ex);
            }

            return null;
        }
        
        /// <summary>
        /// Gets a list of all the company users by the company id
        /// </summary>
        /// <returns></returns>
        public List<User> GetUsersByCompanyId()
        {
            try
            {
                lock (locker)
                {
                    // The join returns only users whose CompanyId equals the session company and
                    // also has a row in the Company table; users of a company that is not stored
                    // are left out.
                    SqlStatement = string.Format("select u.* from User u join Company c " +
            " on c.Id = u.CompanyId where c.Id = {0}", SqlUoW.Sessions.CompanyId);
                    return Database.Query<User>(SqlStatement).ToList();
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlUserRepository method GetUsersByCompanyId executing SQL: " + SqlStatement, ex);
            }

            return new List<User>();
        }

        /// <summary>
        /// Add all user to the User table
        /// </summary>
        /// <param name="userGroups"></param>
        public void AddUsers(List<UserGroup> userGroups)
        {
            // An empty list returns before any database access or session lookup.
            if (userGroups.Count == 0)
                return;

            try
            {
                // The only user that are comming in here are user from the same company.
                var allUsers = GetUsersByCompanyId();

                // Grab all the users that we already have that are about to be updated.
                // This is to prevent crashes when inserting
                var updateUsers = userGroups.Join(allUsers, u => u.UserGroupId, c => c.UserGroupId, (u, c) =>
                                   {
                                       // The join changes the stored User objects in place, so
                                       // their key, CompanyId, Password and LastSyncDate keep
                                       // their local values. A UserGroupId that appears twice in
                                       // userGroups matches the same stored row twice, and that
                                       // row then appears twice in updateUsers.
                                       c.Name = u.Name;
                                       c.Email = u.Email;
                                       c.IsActive = u.IsActive;
                                       c.IsDeleted = u.IsDeleted;
                                       // A missing OriginUserId is stored as 0.
                                       c.OriginUserId = u.OriginUserId.GetValueOrDefault();
                                       // The complete incoming UserGroup is kept as JSON in Data,
                                       // next to the few columns copied out of it.
                                       c.Data = JsonConvert.SerializeObject(u);
                                       return c;
                                   }).ToList();

                // Add the new users if has any
                var newUsers = (from x in userGroups
                                where !updateUsers.Select(y => y.UserGroupId).Contains(x.UserGroupId)
                                select new User()
                                {
                                    // New rows take CompanyId from the session rather than from
                                    // the incoming data, and their Password stays unset. For
                                    // example, with stored ids 1 and 2 and incoming ids 2 and 3,
                                    // id 2 is updated and id 3 is inserted.
                                    UserGroupId = x.UserGroupId,
                                    Email = x.Email,
                                    Name = x.Name,
                                    IsActive = x.IsActive,
                                    IsDeleted = x.IsDeleted,
                                    CompanyId = SqlUoW.Sessions.CompanyId,
                                    OriginUserId = x.OriginUserId.GetValueOrDefault(),
                                    Data = JsonConvert.SerializeObject(x)
                                }).ToList();

                lock (locker)
                {
                    // Both writes happen under one lock. Any exception is only logged, so the
                    // caller never learns that the merge failed.
                    Database.InsertAll(newUsers); // Save the new users to the database
                    Database.UpdateAll(updateUsers); // Update the users with new data
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlUserRepository method AddUsers", ex);
            }
        }

        /// <summary>
        /// Gets all the users concatenated by name.
        /// </summary>
        /// <param name="userGroupIds">List o the user for the names to be grabbed.</param>
        /// <returns></returns>
        public string GetNamesForUserGroupIds(List<int> userGroupIds)
        {
            // The ids are written straight into the IN list, and the query is limited to the
            // session company.
            var users = Database.Query<User>($"select * from User where UserGroupId in ({string.Join(",", userGroupIds)}) and CompanyId = {SqlUoW.Sessions.CompanyId}");

            if (users.Count == 0)
                return "";

            // The names follow the order the database returns, not the order of userGroupIds; for
            // example the names Ann and Bo give "Ann - Bo".
            return string.Join(" - ", users.Select(x => x.Name));
        }

        /// <summary>
        /// Updates the user password on the mobile device (does not update the password on the server)
        /// </summary>
        /// <param name="userGroupId">The "UserGroupId" of the user</param>
        /// <param name="companyId">The "CompanyId" id of the user</param>
        /// <param name="password">The new password.</param>
        public void UpdateUserPassword(int userGroupId, int companyId, string password)
        {
            // Only the local row changes; if no user matches the id pair, nothing happens.
            var user = Database.Query<User>($"select * from User where UserGroupId = {userGroupId} and CompanyId = {companyId}").FirstOrDefault();

            if(user != null)
            {
                user.Password = password;
                Database.Update(user);
            }
        }
    }
}
