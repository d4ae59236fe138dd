/*
 * Stores GalralinTask rows keyed either by a category id, for retail, or by a problem-area id
 * otherwise. A task is added only when no row with that key and name exists, and tasks are deleted
 * by category ids.
 */
using TelviVo.SQLiteAccess;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;
using System.Linq;


namespace TelviVo.SQLiteAccess.Repository
{
  public class SqlGalralinTaskRepository : SQLiteDatabaseBase
  {
    private static object locker = DatabaseLocker;

    public int AddTask(int id, string taskName, bool isRetail)
    {
      lock (locker)
      {
        // Looks up the row by the same key column and exact Name, re-entering the lock, so a
        // repeated call returns the existing row instead of inserting a duplicate.
        GalralinTask task = GetTask(id, taskName, isRetail);
        if (task == null)
        {
          task = new GalralinTask();
          // Retail tasks are keyed by GalralinCategoryId and other tasks by GalralinProblemAreaId;
          // the other column is left unset.
          if (!isRetail)
          {
            task.GalralinProblemAreaId = id;
            task.Name = taskName;
          }
          else
          {
            task.GalralinCategoryId = id;
            task.Name = taskName;
          }

          Database.Insert(task);
        }

        // The Id is the found row's when one existed, otherwise whatever the inserted task carries
        // after Insert.
        return task.Id;
      }
    }

    public List<GalralinTask> GetTasks(int id, bool isRetail)
    {
      lock (locker)
      {
        string where = isRetail ? string.Format("GalralinCategoryId = {0}", id) : string.Format("GalralinProblemAreaId = {0}", id);
        return (from x in Database.Query<GalralinTask>("select * from GalralinTask where " + @where)
                select x).ToList();
      }
    }

    private GalralinTask GetTask(int id, string taskName, bool isRetail)
    {
      lock (locker)
      {
        string where = isRetail ? string.Format("GalralinCategoryId = {0}", id) : string.Format("GalralinProblemAreaId = {0}", id);

        // The name is passed as a ? parameter, while the id is formatted into the statement text.
        return (from x in Database.Query<GalralinTask>("select * from GalralinTask where " + @where + " and Name = ?", taskName)
                select x).FirstOrDefault();
      }
    }

    public void Delete(List<int> categoryIds)
    {
      lock (locker)
      {
        // Only GalralinCategoryId is matched, so tasks keyed by problem area are never removed
        // here; ids 2 and 5 give "in (2,5)".
        Database.Execute("delete from GalralinTask where GalralinCategoryId in (" + string.Join(",", categoryIds) + ")");
      }
    }
  }
}
