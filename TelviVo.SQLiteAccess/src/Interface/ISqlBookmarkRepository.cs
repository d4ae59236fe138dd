/*
 * Bookmark contract that works with two Bookmark types. Reads return the SQLite Tables.Bookmark
 * rows, while AddBookmarks takes DataModel.Entities.Bookmark objects. That is why both namespaces
 * are imported and each use is qualified.
 */
using System.Collections.Generic;
using TelviVo.DataModel.Entities;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlBookmarkRepository : ISQLiteDatabaseBase
    {
        void DeleteBookmarksNotInList(List<int> bookmorkIds);

        void DeleteBookmarksForModuleNotInList(List<int> bookmarkIds, int moduleId);

        List<int> GetModuleContentIds();

        List<Tables.Bookmark> GetBookmarksForUser();

        List<Tables.Bookmark> GetBookmarksForUserByModuleId(int moduleId);

        void AddBookmarks(List<DataModel.Entities.Bookmark> bookmarks);

        /// <summary>
        /// This method and DeleteBookmarkByModuleContentId key by module content id, not by
        /// bookmark id.
        /// </summary>
        Tables.Bookmark GetBookmarkByModuleContentId(int moduleContentId);

        void DeleteBookmarkByModuleContentId(int moduleContentId);

        List<Tables.Bookmark> GetBookmarksToDelete();

        List<Tables.Bookmark> GetBookmarksToUpload();

        List<int> GetModuleIdsForUserBookmarks();



       

    }
}
