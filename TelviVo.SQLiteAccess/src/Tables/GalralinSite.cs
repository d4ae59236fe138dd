/*
 * Maps a site identified by a NOT NULL customer number within a user group and company, with a
 * last sync date and a DoSync flag.
 */
using SQLite;
using System;

namespace TelviVo.SQLiteAccess.Tables
{
    public class GalralinSite
    {
        public int Id { get; set; }

        [NotNull]
        public string CustomerNumber { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        /// <summary>
        /// DateTime cannot be null, so an unset value is stored as DateTime.MinValue.
        /// </summary>
        [NotNull]
        public DateTime LastSyncDate { get; set; }

        [NotNull]
        public bool DoSync { get; set; }
        
    }
}
