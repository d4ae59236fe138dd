/*
 * Keeps the local Bookmark rows of the session's user group and company. Readers filter on those
 * two session ids, and most also on the IsDeleted flag. Writers either hard-delete rows or merge
 * incoming bookmark entities into stored rows. Sync code can pull rows flagged IsDeleted = 1 or
 * rows not yet uploaded, and the module lookups join through ModuleContent to reach a ModuleId.
 * Every method holds the class's locker for its whole run, and most record their SQL text in
 * SqlStatement so a failure can be logged with it; failures are logged and turned into an empty
 * list, null or no action rather than thrown.
 */
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.SQLiteAccess.Repository
{
  public class SqlBookmarkRepository : SQLiteDatabaseBase, ISqlBookmarkRepository
  {
    /// <summary>
    /// Static, so every instance of this repository locks on one object, taken from the base
    /// class's DatabaseLocker.
    /// </summary>
    private static object locker = DatabaseLocker;

    /// <summary>
    /// Get the ids of all of the bookmarks for the user
    /// </summary>
    /// <returns>List of ModuleContentIds</returns>
    public List<int> GetModuleContentIds()
    {
      lock (locker)
      {
        try
        {
          // SqlStatement is assigned before the query runs so the catch block can log the exact
          // text of the statement that failed.
          SqlStatement = string.Format("select * from Bookmark where UserGroupId = {0} and CompanyId = {1} and IsDeleted = 0", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          var results = from x in Database.Query<Bookmark>(SqlStatement)
                        select x.ModuleContentId;

          // Distinct collapses several bookmarks that point at the same content: stored
          // ModuleContentIds 5, 5, 9 give [5, 9].
          return results.Distinct().ToList();
        }
        catch(Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmarkRepository method GetModuleContentIds executing SQL: " + SqlStatement, ex);
        }

        // Reached only when the query threw, so callers get an empty list rather than null.
        return new List<int>();
      }
    }

    /// <summary>
    /// Delete all of the users Bookmarks not in the list
    /// </summary>
    /// <param name="bookmarkIds"></param>
    public void DeleteBookmarksNotInList(List<int> bookmarkIds)
    {
      lock (locker)
      {
        try
        {
          // The kept ids are joined into a literal list, so [3, 7] becomes "not in (3,7)".
          // IsDeleted is not checked, so flagged rows outside the list are removed too.
          SqlStatement = string.Format("delete from Bookmark where UserGroupId = {0} and CompanyId = {1} and BookmarkId not in ({2})", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, string.Join(",", bookmarkIds));
          // Query is used to run the delete statement; the rows it returns are discarded.
          Database.Query<Bookmark>(SqlStatement);
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method DeleteBookmarksNotInList executing SQL: " + SqlStatement, ex);
        }
      }
    }

    public void DeleteBookmarksForModuleNotInList(List<int> bookmarkIds, int moduleId)
    {
      lock (locker)
      {
        try
        {
          // SQLite's DELETE has no join clause, so this module's bookmark ids are first gathered
          // through a join on ModuleContent and then deleted by id in a second statement.
          SqlStatement = string.Format("Select b.BookmarkId From Bookmark b Join ModuleContent mc On b.ModuleContentId = mc.ModuleContentId Where mc.ModuleId = {0} And b.UserGroupId = {1} and b.CompanyId = {2} and b.BookmarkId not in ({3})", moduleId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, string.Join(",", bookmarkIds));
          var results = (from x in Database.Query<Bookmark>(SqlStatement)
                        select x.BookmarkId).ToList();

          // When nothing matched, the delete is skipped instead of being sent with an empty id
          // list.
          if (results.Count > 0)
          {
            SqlStatement = string.Format("Delete from Bookmark where UserGroupId = {0} and CompanyId = {1} and BookmarkId in ({2})", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, string.Join(",", results));
            Database.Query<Bookmark>(SqlStatement);
          }
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method DeleteBookmarksNotInList executing SQL: " + SqlStatement, ex);
        }
      }
    }

    /// <summary>
    /// Get all of the users Bookmarks
    /// </summary>
    /// <returns></returns>
    public List<Bookmark> GetBookmarksForUser()
    {
      lock (locker)
      {
        try
        {
          // Only rows with IsDeleted = 0 come back, so bookmarks flagged for cloud deletion are
          // hidden here and AddBookmarks never matches them.
          SqlStatement = string.Format("select * from Bookmark where UserGroupId = {0} and CompanyId = {1} and IsDeleted = 0", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          return Database.Query<Bookmark>(SqlStatement);

        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method GetBookmarksForUser executing SQL: " + SqlStatement, ex);
        }

        return new List<Bookmark>();
      }
    }

    public List<Bookmark> GetBookmarksForUserByModuleId(int moduleId)
    {
      lock (locker)
      {
        try
        {
          // b.* keeps only the Bookmark columns, so the joined ModuleContent row acts purely as a
          // filter on ModuleId.
          SqlStatement = string.Format("Select b.* from Bookmark b Join ModuleContent mc On b.ModuleContentId = mc.ModuleContentId Where mc.ModuleId = {0} And b.UserGroupId = {1} and b.CompanyId = {2} and b.IsDeleted = 0", moduleId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          return Database.Query<Bookmark>(SqlStatement);

        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method GetBookmarksForUser executing SQL: " + SqlStatement, ex);
        }

        return new List<Bookmark>();
      }
    }

    /// <summary>
    /// Insert and Edit the users Bookmarks
    /// </summary>
    /// <param name="bookmarks"></param>
    public void AddBookmarks(List<DataModel.Entities.Bookmark> bookmarks)
    {
      try
      {
        lock (locker)
        {
          // Calling GetBookmarksForUser here re-enters the same lock, which C# allows on the same
          // thread.
          var currentBookmarks = GetBookmarksForUser();
          // Join pairs each incoming bookmark with the stored row of the same BookmarkId and
          // copies BookmarkGroupId and ModuleContentId onto that stored row. Its other columns,
          // such as UserGroupId, CompanyId and DoSync, keep their stored values. If two incoming
          // items share an id, the later item's values win.
          var updates = bookmarks.Join(currentBookmarks, b => b.BookmarkId, c => c.BookmarkId, (b, c) =>
              {
                c.BookmarkGroupId = b.BookmarkGroupId;
                c.ModuleContentId = b.ModuleContentId;
                return c;
              }).ToList();

          // Incoming bookmarks with no matching stored row become new rows stamped with the
          // session's ids. For example, with incoming ids 4 and 8 and stored id 4, row 4 is
          // updated and row 8 is inserted. UserGroupId.Value throws when the session has no user
          // group, and the outer catch logs that.
          var newPins = bookmarks
            .Where(b => !updates.Select(u => u.BookmarkId).Contains(b.BookmarkId))
            .Select(b => new Tables.Bookmark
            {
              BookmarkGroupId = b.BookmarkGroupId,
              BookmarkId = b.BookmarkId,
              ModuleContentId = b.ModuleContentId,
              UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
              CompanyId = SqlUoW.Sessions.CompanyId
            }).ToList();

          // The true argument runs each batch in its own transaction, and the inserts are written
          // before the updates.
          Database.InsertAll(newPins, true);
          Database.UpdateAll(updates, true);
        }
      }
      catch (Exception ex)
      {
        SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method AddBookmarks", ex);
      }
    }

    /// <summary>
    /// Get a specific bookmark by ModuleContentId
    /// </summary>
    /// <param name="moduleContentId"></param>
    /// <returns></returns>
    public Bookmark GetBookmarkByModuleContentId(int moduleContentId)
    {
      lock (locker)
      {
        try
        {
          SqlStatement = string.Format("select * from Bookmark where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          // There is no IsDeleted filter here, so a row flagged for deletion can be returned. With
          // several matches the first one wins, and null comes back when none match or the query
          // fails.
          return Database.Query<Bookmark>(SqlStatement).FirstOrDefault();

        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method GetBookmarkByModuleContentId executing SQL: " + SqlStatement, ex);
        }

        return null;
      }
    }

    public void DeleteBookmarkByModuleContentId(int moduleContentId)
    {
      lock (locker)
      {
        try
        {
          SqlStatement = string.Format("delete from Bookmark where ModuleContentId = {0} and UserGroupId = {1} and CompanyId = {2}", moduleContentId, SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          // Every row for this content and user is removed outright rather than flagged.
          Database.Query<Bookmark>(SqlStatement);
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method DeleteBookmarkByModuleContentId executing SQL: " + SqlStatement, ex);
        }
      }
    }

    /// <summary>
    /// Get all of the Bookmarks that to be deleted in the cloud
    /// </summary>
    /// <returns></returns>
    public List<Bookmark> GetBookmarksToDelete()
    {
      lock (locker)
      {
        try
        {
          // Unlike the other readers, this picks only rows flagged IsDeleted = 1, which is the set
          // that GetBookmarksForUser hides.
          SqlStatement = string.Format("select * from Bookmark where IsDeleted = 1 and UserGroupId = {0} and CompanyId= {1}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          return Database.Query<Bookmark>(SqlStatement).ToList();
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method GetBookmarksToDelete executing SQL: " + SqlStatement, ex);
        }

        return new List<Bookmark>();
      }
    }

    /// <summary>
    /// Pulls a list of Bookmarks that need to be added in the cloud
    /// </summary>
    /// <returns></returns>
    public List<Bookmark> GetBookmarksToUpload()
    {
      lock (locker)
      {
        try
        {
          // A row qualifies only while its BookmarkId is still 0, DoSync is set and it is not
          // flagged deleted.
          SqlStatement = string.Format("select * from bookmark where DoSync = 1 and IsDeleted = 0 and bookmarkId = 0 and UserGroupId = {0} and CompanyId = {1}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          return Database.Query<Bookmark>(SqlStatement).ToList();
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method GetBookmarksToUpload executing SQL: " + SqlStatement, ex);
        }

        return new List<Bookmark>();
      }
    }

    /// <summary>
    /// Get all of the modules for the user that have bookmarks
    /// </summary>
    /// <returns></returns>
    public List<int> GetModuleIdsForUserBookmarks()
    {
      lock (locker)
      {
        try
        {
          var sql = string.Format("select distinct mc.ModuleId from Bookmark b join ModuleContent mc on b.ModuleContentId = mc.ModuleContentId where b.UserGroupId = {0} and b.CompanyId = {1}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId);
          // The single ModuleId column is mapped onto ModuleContent objects by column name, so
          // only ModuleId is filled. Bookmarks flagged deleted still count here.
          var results = from x in Database.Query<ModuleContent>(sql)
                        select x.ModuleId;

          return results.ToList();
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlBookmark Repository method GetModuleIdsForUserBookmarks executing SQL: " + SqlStatement, ex);
        }

        return new List<int>();
      }
    }
  }
}
