/*
 * Extends the generic Bookmark repository with per-user listing, loading, synchronization, adding
 * and deleting, plus the bookmarked module content for a module.
 */
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;
using SQLiteTables = TelviVo.SQLiteAccess.Tables;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IBookmarkRepository : IRepository<Bookmark>
    {
        List<Bookmark> GetUserBookmarks();
        List<ModuleContentHydratedDTO> GetBookmarkedModuleContentForModule(int moduleId);
        void LoadUserBookmarks();
        int AddBookmark(Bookmark bookmark);
        /// <summary>
        /// Deletion takes the SQLite table row type, while AddBookmark takes the entity type and
        /// returns an int.
        /// </summary>
        void DeleteBookmark(SQLiteTables.Bookmark bookmark);
        void SynchronizeBookmarks();
    }
}
