/*
 * Maps a row linking an assessment id to a module id, scoped by user group and company, with every
 * id column NOT NULL.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class ModuleAssessment
    {
        public int Id { get; set; }

        [NotNull]
        public int AssessmentId { get; set; }

        [NotNull]
        public int ModuleId { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }
    }
}
