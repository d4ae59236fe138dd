/*
 * Holds a string Number and a Name, with no sqlite-net attributes.
 */
namespace TelviVo.SQLiteAccess.Tables
{
    public class SI7_ProblemCode
    {
        public string Number { get; set; }
        public string Name { get; set; }
    }
}
