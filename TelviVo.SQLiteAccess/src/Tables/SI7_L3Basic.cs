/*
 * Holds a number and a name, with no sqlite-net attributes.
 */
namespace TelviVo.SQLiteAccess.Tables
{
    public class SI7_L3Basic
    {
        public int Number { get; set; }
        public string Name { get; set; }
    }
}
