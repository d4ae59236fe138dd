/*
 * Maps an assessment row for sqlite-net. Name is indexed and uses NOCASE collation, so lookups by
 * name ignore letter case.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Assessment
    {
        public int Id { get; set; }

        [NotNull]
        public int AssessmentId { get; set; }

        /// <summary>
        /// Nullable, unlike the NotNull ids, so this column can store NULL.
        /// </summary>
        public int? MasterAssessmentId { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        [Indexed, Collation("NOCASE")]
        public string Name { get; set; }

        public string Description { get; set; }

        public string Data { get; set; }
    }
}
