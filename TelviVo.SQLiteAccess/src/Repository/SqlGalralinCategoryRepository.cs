/*
 * Stores Galralin categories under problem areas, adding a name only when that area does not have
 * it yet, and deletes categories together with their tasks. Delete finds the categories of the
 * given problem areas and has a lazily created SqlGalralinTaskRepository delete the tasks under
 * those category ids. It then removes the categories, all inside the shared lock.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlGalralinCategoryRepository : SQLiteDatabaseBase
    {
        #region Constructors

        public SqlGalralinCategoryRepository()
        {
        }

        #endregion

        private static readonly object locker = DatabaseLocker;

        SqlGalralinTaskRepository _taskRepository;
        SqlGalralinTaskRepository TaskRepository
        {
            get { return _taskRepository ?? (_taskRepository = new SqlGalralinTaskRepository()); }
        }

        public int AddCategory(int problemAreaId, string category) // returns the ID
        {
            lock (locker)
            {
                // Lookup and insert share one lock, so callers locking the same object cannot both
                // miss the pair and insert it twice. GetCategory takes the lock again, which a C#
                // lock allows on the same thread.
                var cat = GetCategory(problemAreaId, category);

                if (cat == null)
                {
                    cat = new GalralinCategory { GalralinProblemAreaId = problemAreaId, Name = category };
                    Database.Insert(cat);
                }
                return cat.Id;
            }
        }

        public List<GalralinCategory> GetCategories(int problemAreaId)
        {
            lock (locker)
            {
                return Database.Query<GalralinCategory>(string.Format("select * from GalralinCategory where GalralinProblemAreaId = {0}", problemAreaId)).ToList();
            }
        }

        public void Delete(List<int> problemAreaIds)
        {
            lock (locker)
            {
                // The ids are joined into the list text, so [3, 5] gives "in (3,5)"; the same text
                // is reused for the delete below.
                var categories = Database.Query<GalralinCategory>("select * from GalralinCategory where GalralinProblemAreaId in (" + string.Join(",", problemAreaIds) + ")").ToList();
                if (categories.Count > 0)
                {
                    // The task delete runs inside this lock and takes it again on the same thread,
                    // which a C# lock permits.
                    TaskRepository.Delete(categories.Select(x => x.Id).ToList());
                    Database.Execute("delete from GalralinCategory where GalralinProblemAreaId in (" + string.Join(",", problemAreaIds) + ")");
                }
            }
        }


        GalralinCategory GetCategory(int problemAreaId, string category)
        {
            lock (locker)
            {
                return Database.Query<GalralinCategory>("select * from GalralinCategory where GalralinProblemAreaId = ? and Name = ?", problemAreaId, category).FirstOrDefault();
            }
        }

    }
}
