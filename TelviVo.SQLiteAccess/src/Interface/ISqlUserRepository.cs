/*
 * Declares the contract for locally stored users, extending ISQLiteDatabaseBase, with credential
 * and group lookups, bulk insert and password updates.
 */
using TelviVo.DataModel.Entities;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlUserRepository : ISQLiteDatabaseBase
    {
        User GetByEmailPassword(string email, string password, int companyId);

        User GetByUserGroupId(int id);

        List<User> GetUsersByCompanyId();

        /// <summary>
        /// Takes UserGroup entities, while the lookups return User table rows.
        /// </summary>
        void AddUsers(List<UserGroup> Users);

        DateTimeOffset GetLastSyncDateForUser();

        /// <summary>
        /// Returns one string for the whole list of ids rather than one name per id.
        /// </summary>
        string GetNamesForUserGroupIds(List<int> userGroupIds);

        void UpdateUserPassword(int userGroupId, int companyId, string password);
    }
}
