/*
 * Holds string Number, Name and NumberSite fields, with no sqlite-net attributes.
 */
namespace TelviVo.SQLiteAccess.Tables
{
    public class SI7_L4Basic
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string NumberSite { get; set; }
    }
}
