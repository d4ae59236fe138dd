/*
 * Narrows the inherited GetAll to Feedback rows of the session's user group and company, mapping
 * them onto whatever type T the caller asks for.
 */
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.SQLiteAccess.Repository
{
  public class SqlFeedbackRepository : SQLiteDatabaseBase, ISqlFeedbackRepository
  {
    private static object locker = DatabaseLocker;

    public override List<T> GetAll<T>()
    {
      lock (locker)
      {
        return Database.Query<T>(string.Format("select * from Feedback where UserGroupId = {0} and CompanyId = {1}", SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)).ToList();
      }
    }
  }
}
