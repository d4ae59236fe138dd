/*
 * Caches value lists per user and company in the SQLite ValueList table, scoped by the UserGroupId
 * and CompanyId of the current session. GetByValueListId reads one list and returns null after
 * logging any error. AddValueList merges incoming DTOs: for rows that already exist it replaces
 * only the JSON in Data, and unknown ids become new rows.
 */
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataModel.TransferObjects;
using System;
using System.Collections.Generic;
using TelviVo.SQLiteAccess.UoW;
using Newtonsoft.Json;
using System.Linq;

namespace TelviVo.SQLiteAccess.Repository
{
    /// <summary>
    /// Repository for all the SqlValueList database functions.
    /// </summary>
    public class SqlValueListRepository : SQLiteDatabaseBase, ISqlValueListRepository
    {
        /// <summary>
        /// Done so that no more than one thread accesses to the database at the same time.
        /// This must be consistantly in every class using the database or it is still
        /// possible to get a lock errors on the database.
        /// </summary>
        private static object locker = DatabaseLocker;
        
        /// <summary>
        /// Gets one ValueList by the valueListId
        /// </summary>
        /// <param name="valueListId"></param>
        /// <returns></returns>
        public ValueList GetByValueListId(int valueListId)
        {
            try
            {
                lock (locker)
                {
                    // A matching ValueListId alone is not enough; the row must also belong to the
                    // user and company of the session, so another user's copy of the same list is
                    // never returned.
                    SqlStatement = $"select * from ValueList where UserGroupId = {SqlUoW.Sessions.UserGroupId} and CompanyId = {SqlUoW.Sessions.CompanyId} and ValueListId = {valueListId}";
                    return Database.Query<ValueList>(SqlStatement).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                SqlUoW.Logs.AddLog("Exception in SqlValueListRepository method GetByValueListId executing SQL: " + SqlStatement, ex);
            }

            return null;
        }

        /// <summary>
        /// Adds a list of ValueList to the database
        /// </summary>
        /// <param name="valueLists"></param>
        public void AddValueList(List<ValueListDTO> valueLists)
        {
            // The read of existing rows and both writes sit inside one lock, so no other
            // repository that uses the shared locker can write between them.
            lock (locker)
            {
                try
                {
                    // This grabs the valuelists to be updated sets the newest data in the table.
                    // This is nessesary since you can not insert valuelist that already exists
                    // even if you are just updaing it becasue they have a primarey key relationship
                    var existing = Database.Table<ValueList>().Where(x => x.UserGroupId == SqlUoW.Sessions.UserGroupId && x.CompanyId == SqlUoW.Sessions.CompanyId);
                    // Existing rows get only fresh Data JSON, and their other columns stay as
                    // stored. For example, with stored ids 1 and 2 and incoming ids 2 and 3, row 2
                    // is updated, row 3 is inserted and row 1 is left untouched.
                    var updates = valueLists.Join(existing, v => v.ValueListId, c => c.ValueListId, (v, c) =>
                                              {
                                                  c.Data = JsonConvert.SerializeObject(v);
                                                  return c;
                                              }).ToList();

                    // This just gets new valuelists that are about to be added to the database
                    var inserts = (from x in valueLists 
                                   where !updates.Select(y => y.ValueListId).Contains(x.ValueListId)
                               select new ValueList(x, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();

                    // If the session has no UserGroupId, .Value has already thrown while the
                    // inserts list was built, so nothing is written and the error is only logged.
                    Database.InsertAll(inserts);
                    Database.UpdateAll(updates);
                }
                catch (Exception ex)
                {
                    SqlUoW.Logs.AddLog("Exception in SqlValueListRepository method AddValueList", ex);
                }
            }
        }
    }
}
