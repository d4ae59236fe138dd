/*
 * Maps a feedback row whose Data string is NOT NULL, scoped by user group and company.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Feedback
    {
        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [NotNull]
        public string Data { get; set; }
    }
}
