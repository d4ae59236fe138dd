/*
 * Holds a number and a name; the table name is fixed to SI7_L1Basics.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    [Table("SI7_L1Basics")]
    public class SI7_L1Basic
    {
        public int Number { get; set; }
        public string Name { get; set; }
    }
}
