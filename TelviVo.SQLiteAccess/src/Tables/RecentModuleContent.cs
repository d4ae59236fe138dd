/*
 * Maps one SQLite row that ties a module content item to a user group and company with a creation
 * time; every column except Id is declared NotNull.
 */
using SQLite;
using System;

namespace TelviVo.SQLiteAccess.Tables
{
    /// <summary>
    /// Recently opened content, ordered by Created.
    /// </summary>
    public class RecentModuleContent
    {
        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [NotNull]
        public int ModuleContentId { get; set; }

        /// <summary>
        /// Created is this table's only time column, so any recency order depends on it being set
        /// when the row is written.
        /// </summary>
        [NotNull]
        public DateTimeOffset Created { get; set; }

        [NotNull]
        public bool DoSync { get; set; }
    }
}
