using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    /// <summary>
    /// Child row of a site, by GalralinSiteId.
    /// </summary>
    public class GalralinFloor
    {
        public int Id { get; set; }

        [NotNull]
        public int GalralinSiteId { get; set; }

        [NotNull]
        public string Name { get; set; }
    }
}
