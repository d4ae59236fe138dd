using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    /// <summary>
    /// Child row of a problem area, by GalralinProblemAreaId.
    /// </summary>
    public class GalralinCategory
    {
        public int Id { get; set; }

        [NotNull]
        public int GalralinProblemAreaId { get; set; }

        [NotNull]
        public string Name { get; set; }
    }
}
