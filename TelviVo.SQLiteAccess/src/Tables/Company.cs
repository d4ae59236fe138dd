/*
 * Maps a company row whose Name is indexed and compared case-insensitively through NOCASE
 * collation.
 */
using SQLite;
using Newtonsoft.Json.Linq;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Company
    {
        public int Id { get; set; }

        [Indexed,Collation("NOCASE")]
        public string Name { get; set; }
        public string ApiUrl { get; set; }
    }
}
