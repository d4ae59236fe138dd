/*
 * Maps a bookmark row that points at a module content id, scoped by user group and company, with
 * DoSync and IsDeleted flags.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Bookmark
    {
        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [NotNull]
        public int BookmarkId { get; set; }

        /// <summary>
        /// Nullable, so a bookmark may have no group id.
        /// </summary>
        public int? BookmarkGroupId { get; set; }

        [NotNull]
        public int ModuleContentId { get; set; }

        public bool DoSync { get; set; }

        public bool IsDeleted { get; set; }
    }
}
