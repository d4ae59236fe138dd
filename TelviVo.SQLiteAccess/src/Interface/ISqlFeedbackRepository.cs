/*
 * Feedback contract with no members beyond the inherited generic CRUD, upload and transaction
 * methods.
 */
namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlFeedbackRepository : ISQLiteDatabaseBase
    {
    }
}
