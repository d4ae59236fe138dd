using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    /// <summary>
    /// Child row of a floor, by GalralinFloorId.
    /// </summary>
    public class GalralinProblemArea
    {
        public int Id { get; set; }

        [NotNull]
        public int GalralinFloorId { get; set; }

        [NotNull]
        public string Name { get; set; }
    }
}
