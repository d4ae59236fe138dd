/*
 * Maps the stored login session: company URL, id and name, the user's email, name and password,
 * and the admin flags. It also holds the token fields: type, access, refresh, reset, lifetime,
 * issue time and expiry time.
 */
using SQLite;
using System;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Session
    {
        public int Id { get; set; }

        public int UserGroupId { get; set; }

        public string CompanyUrl { get; set; }

        public int CompanyId { get; set; }

        /// <summary>
        /// NOCASE on CompanyName, Email and UserName lets a lookup match stored values whatever
        /// their case, so User@X matches user@x.
        /// </summary>
        [Collation("NOCASE")]
        public string CompanyName { get; set; }

        [Collation("NOCASE")]
        public string Email { get; set; }

        [Collation("NOCASE")]
        public string UserName { get; set; }

        public string Password { get; set; }

        public Int64 ExpiresIn { get; set; }

        public string RefreshToken { get; set; }

        public bool IsSuperAdmin { get; set; }

        public bool IsAdmin { get; set; }

        public string TokenType { get; set; }

        public string AccessToken { get; set; }

        public DateTimeOffset Issued { get; set; }

        public DateTimeOffset Expires { get; set; }

        public int? ModuleContentId { get; set; }

        public string ResetToken { get; set; }

        public int LocationModuleId { get; set; }

    }
}
