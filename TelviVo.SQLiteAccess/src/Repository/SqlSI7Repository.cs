/*
 * Reads every row of the SI7_L1Basics table without filtering, and marks the session's
 * GalralinSite rows for sync. Both methods hold the shared locker while they touch the database.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlSI7Repository : SQLiteDatabaseBase,ISqlSI7Repository
    {
        private SqlGalralinFloorRepository _floorRepository;

        private SqlGalralinFloorRepository FloorRepository
        {
            get { return _floorRepository ?? (_floorRepository = new SqlGalralinFloorRepository()); }
        }

        /// <summary>
        /// Returns all rows as stored, with no session scope and no ordering.
        /// </summary>
        public List<SI7_L1Basic> SI7_GetL1Basics()
        {
            lock (locker)
            {
                return Database.Query<SI7_L1Basic>("select * from SI7_L1Basics").ToList();
            }
        }

        /// <summary>
        /// Runs the same statement as the site repository's SetDoSync: DoSync is set to 1 for every
        /// GalralinSite row of the current company and user group.
        /// </summary>
        public void SetDoSync()
        {
            lock (locker)
            {
                Database.Execute(string.Format("update GalralinSite set DoSync = 1 where CompanyId = {0} and UserGroupId = {1}", SqlUoW.Sessions.CompanyId, SqlUoW.Sessions.UserGroupId.Value));
            }
        }

        /// <summary>
        /// The lock that every repository class shares (SQLiteDatabaseBase.DatabaseLocker).
        /// </summary>
        private static object locker = DatabaseLocker;
    }
}
