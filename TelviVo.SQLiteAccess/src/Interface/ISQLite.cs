/*
 * Supplies the SQLite connection that SQLiteDatabaseBase caches and creates its tables on.
 */
using SQLite;
namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
