/*
 * Maps a user of a company to a table row whose attributes define its indexes and case rules.
 */
using System;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class User
    {
        public int Id { get; set; }
        /// <summary>
        /// Both columns form the unique UserGroupIdCompanyIdIndex, so at most one row exists per
        /// user group and company pair.
        /// </summary>
        [NotNull, Indexed(Name = "UserGroupIdCompanyIdIndex", Order = 1, Unique = true)]
        public int UserGroupId { get; set; }
        [NotNull, Indexed(Name = "UserGroupIdCompanyIdIndex", Order = 2, Unique = true)]
        public int CompanyId { get; set; }

        /// <summary>
        /// Email and Password form EmailPasswordIndex. Email compares without case under NOCASE,
        /// while Password compares exactly.
        /// </summary>
        [Indexed(Name = "EmailPasswordIndex", Order = 1), Collation("NOCASE")]
        public string Email { get; set; }
        [Collation("NOCASE")]
        public string Name { get; set; }
        [Collation("NOCASE")]
        public string UserName { get; set; }
        [Indexed(Name = "EmailPasswordIndex", Order = 2)]
        public string Password { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool CompanyIsLoaded { get; set; }
        public DateTimeOffset LastSyncDate { set; get; }
        public int OriginUserId { get; set; }
        public string Data { get; set; }
    }
}
