/*
 * Manages site rows keyed by customer number and tied to the session's company and user group,
 * plus the floors beneath them. GetByCustumerNumber finds a site only when it has a full chain
 * down to tasks, while AddSite matches the bare site row. Delete removes a site's floors through a
 * lazily created floor repository before removing the site. SetDoSync marks every site of the
 * session for sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlGalralinSiteRepository : SQLiteDatabaseBase,ISqlGalralinSiteRepository
    {
        private SqlGalralinFloorRepository _floorRepository;

        /// <summary>
        /// Created on first use and kept for this instance; Delete is its only user here.
        /// </summary>
        private SqlGalralinFloorRepository FloorRepository
        {
            get { return _floorRepository ?? (_floorRepository = new SqlGalralinFloorRepository()); }
        }

        public List<GalralinFloor> GetFloors(int galralinSiteId)
        {
            lock (locker)
            {
                var result =
                    Database.Query<GalralinFloor>(string.Format("select * from GalralinFloor where GalralinSiteId = {0}", galralinSiteId))
                        .ToList();

                return result;
            }
        }

        /// <summary>
        /// The inner joins through floor, problem area, category and task mean a site with no task
        /// anywhere beneath it returns null. When several tasks match, the first joined row is
        /// returned.
        /// </summary>
        public GalralinSite GetByCustumerNumber(string customerNumber)
        {
            lock (locker)
            {
                string sql = string.Format(
                    "select cs.* from GalralinSite cs " +
                    "join GalralinFloor cf on cs.id = cf.GalralinSiteId " +
                    "join GalralinProblemArea cpa on cf.Id = cpa.GalralinFloorId " +
                    "join GalralinCategory cc on cpa.Id = cc.GalralinProblemAreaId " +
                    "join GalralinTask ct on cc.id = ct.GalralinCategoryId " +
                    "where CustomerNumber = ? and CompanyId = {0} and UserGroupId = {1}",
                    SqlUoW.Sessions.CompanyId, SqlUoW.Sessions.UserGroupId.Value);

                return Database.Query<GalralinSite>(sql, customerNumber).FirstOrDefault();
            }
        }

        /// <summary>
        /// Lookup here matches the site row directly, so a bare site inserted here is found
        /// on the next call and its id is returned again.
        /// </summary>
        public int AddSite(string customerNumber)
        {
            lock (locker)
            {
                var site = Database.Query<GalralinSite>("select * from GalralinSite where CustomerNumber = ? and CompanyId = ? and UserGroupId = ?",
                    customerNumber, SqlUoW.Sessions.CompanyId, SqlUoW.Sessions.UserGroupId.Value).FirstOrDefault();
                if (site == null)
                {
                    // A newly created site starts with DoSync false and LastSyncDate set to the
                    // local current time; SetDoSync later turns DoSync on.
                    site = new GalralinSite { CompanyId = SqlUoW.Sessions.CompanyId, CustomerNumber = customerNumber, DoSync = false, LastSyncDate = DateTime.Now, UserGroupId = SqlUoW.Sessions.UserGroupId.Value };
                    Database.Insert(site);
                }

                return site.Id;
            }
        }

        /// <summary>
        /// The lookup uses only CustomerNumber, without company or group, and takes the first
        /// match. Floors are deleted before the site row, so the floor repository's delete can
        /// still run while the site exists.
        /// </summary>
        public void Delete(string customerNumber)
        {
            lock (locker)
            {
                var site = Database.Query<GalralinSite>("select * from GalralinSite where CustomerNumber = ?", customerNumber).FirstOrDefault();
                if (site != null)
                {
                    FloorRepository.Delete(site.Id);
                    Database.Execute(string.Format("delete from GalralinSite where Id = {0}", site.Id));
                }
            }
        }

        /// <summary>
        /// Sets DoSync on every site of the current company and user group in one statement,
        /// whether or not the site changed.
        /// </summary>
        public void SetDoSync()
        {
            lock (locker)
            {
                Database.Execute(string.Format("update GalralinSite set DoSync = 1 where CompanyId = {0} and UserGroupId = {1}", SqlUoW.Sessions.CompanyId, SqlUoW.Sessions.UserGroupId.Value));
            }
        }

        private static object locker = DatabaseLocker;
    }
}
