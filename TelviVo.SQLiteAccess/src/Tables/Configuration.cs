/*
 * Maps display settings per user group and company: visibility flags for search, map and recent
 * locations, and row counts for map and recent-location lists. It also holds an OlderVersionTries
 * count and a places-near-me distance with an integer unit code.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Configuration
    {
        public int Id { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        public bool SearchIsVisible { get; set; }

        public bool MapIsVisible { get; set; }

        public bool RecentLocationIsVisible { get; set; }

        public int MapDisplayRows { get; set; }

        public int RecentLocationRows { get; set; }

        public int OlderVersionTries { get; set; }

        public int PlacesNearMeUnitOfDistance { get; set; }

        public int PlacesNearMeDistance{ get; set; }
      
    }
}
