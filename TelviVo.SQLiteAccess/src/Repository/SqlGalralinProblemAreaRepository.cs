/*
 * Stores named problem areas under a floor. Adding is find-or-create on floor plus name, so
 * repeating a name returns the existing row's id. Deleting by floor ids first passes the matching
 * area ids to the category repository, then removes the areas. The category repository is created
 * on first use and kept for this instance.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlGalralinProblemAreaRepository:SQLiteDatabaseBase
    {
        private SqlGalralinCategoryRepository _categoryRepository;
        /// <summary>
        /// Created lazily, once per repository instance, and used only by Delete.
        /// </summary>
        private SqlGalralinCategoryRepository CategoryRepository
        {
            get { return _categoryRepository ?? (_categoryRepository = new SqlGalralinCategoryRepository()); }
        }

        /// <summary>
        /// Find-or-create: the name lookup runs first, so two calls with the same floor and name
        /// return the same Id.
        /// </summary>
        public int AddProblemArea(int floorId, string problemArea)
        {
            lock (locker)
            {
                var area = GetProblemArea(floorId, problemArea);
                if (area == null)
                {
                    area = new GalralinProblemArea { GalralinFloorId = floorId, Name = problemArea };
                    Database.Insert(area);
                }

                return area.Id;
            }
        }

        public List<GalralinProblemArea> GetProblemAreas(int floorId)
        {
            lock (locker)
            {
                return
                    Database.Query<GalralinProblemArea>(string.Format("select * from GalralinProblemArea where GalralinFloorId = {0}",
                        floorId)).ToList();
            }
        }

        /// <summary>
        /// Areas are queried first because the category delete needs their ids. Categories are then
        /// removed before their areas. Nothing is deleted when no area belongs to the given floors.
        /// </summary>
        public void Delete(List<int> floorIds)
        {
            lock (locker)
            {
                var areas = Database.Query<GalralinProblemArea>("select * from GalralinProblemArea where GalralinFloorId in (" +
                                                               string.Join(",", floorIds) + ")");
                if (areas.Count > 0)
                {
                    CategoryRepository.Delete(areas.Select(x => x.Id).ToList());
                    // The lowercase table name still matches, because SQLite table names are
                    // case-insensitive.
                    Database.Execute("delete from galralinProblemArea where GalralinFloorId in (" + string.Join(",", floorIds) + ")");
                }
            }
        }

        private GalralinProblemArea GetProblemArea(int floorId, string problemArea)
        {
            lock (locker)
            {
                // Name is passed as a bound ? parameter, so its text is matched exactly as given.
                return
                    Database.Query<GalralinProblemArea>(string.Format("select * from GalralinProblemArea where GalralinFloorId = {0} and Name = ?", floorId), problemArea).FirstOrDefault();
            }
        }

        private static object locker = DatabaseLocker;
    }
}
