/*
 * Stores Galralin floors per site and deletes a site's floors along with whatever the problem area
 * repository removes for them. AddFloor returns the id of the floor with that name on that site,
 * inserting it first if absent. Delete collects the site's floor ids, hands them to a lazily
 * created SqlGalralinProblemAreaRepository and then deletes the floors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlGalralinFloorRepository : SQLiteDatabaseBase
    {
        #region Constructors

        public SqlGalralinFloorRepository()
        {

        }

        #endregion

        private static readonly object locker = DatabaseLocker;

        SqlGalralinProblemAreaRepository _problemAreaRepository;
        SqlGalralinProblemAreaRepository ProblemAreaRepository
        {
            get { return _problemAreaRepository ?? (_problemAreaRepository = new SqlGalralinProblemAreaRepository()); }
        }

        public int AddFloor(int galralinSiteId, string floorName) // returns the ID
        {
            lock (locker)
            {
                // Matches on both name and site, so the same floor name can exist once per site.
                // Lookup and insert sit under one lock, so callers locking the same object cannot
                // both add it.
                var floor = Database.Query<GalralinFloor>("select * from GalralinFloor where Name = ? and GalralinSiteId = ?", floorName, galralinSiteId).FirstOrDefault();

                if (floor == null)
                {
                    floor = new GalralinFloor { GalralinSiteId = galralinSiteId, Name = floorName };
                    Database.Insert(floor);
                }
                return floor.Id;
            }
        }


        public List<GalralinFloor> GetFloors(int galralinSiteId)
        {
            lock (locker)
            {
                return Database.Query<GalralinFloor>(string.Format("select * from GalralinFloor where GalralinSiteId = {0}", galralinSiteId)).ToList();
            }
        }

        public void Delete(int siteId)
        {
            lock (locker)
            {
                // Site 4 gives "select * from GalralinFloor where GalralinSiteId = 4". With no
                // floors, nothing further runs.
                List<GalralinFloor> floors = Database.Query<GalralinFloor>(string.Format("select * from GalralinFloor where GalralinSiteId = {0}", siteId));
                if (floors.Count > 0)
                {
                    // This call takes the same shared lock again on this thread.
                    ProblemAreaRepository.Delete(floors.Select(x => x.Id).ToList());
                    Database.Execute(String.Format("delete from GalralinFloor where GalralinSiteId = {0}", siteId));
                }
            }
        }


    }
}
