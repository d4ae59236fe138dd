using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    /// <summary>
    /// A task under a Galralin category and problem area. Name must not be null.
    /// </summary>
    public class GalralinTask
    {
        public int Id { get; set; }

        public int GalralinCategoryId { get; set; }

        public int GalralinProblemAreaId { get; set; }

        [NotNull]
        public string Name { get; set; }
    }
}
