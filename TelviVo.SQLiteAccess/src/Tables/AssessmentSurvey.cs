/*
 * Maps a row that pairs a master assessment id with a master survey id, scoped by user group and
 * company, with every id column NOT NULL.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class AssessmentSurvey
    {
        public int Id { get; set; }

        [NotNull]
        public int MasterAssessmentId { get; set; }

        [NotNull]
        public int MasterSurveyId { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }
    }
}
