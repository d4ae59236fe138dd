/*
 * Reads the session user's images for one local survey instance and writes edited image rows back.
 * A failed read is logged and returns an empty list, while UpdateImages lets its exceptions reach
 * the caller.
 */
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.SQLiteAccess.Repository
{
  public class SqlImageRepository : SQLiteDatabaseBase, ISqlImageRepository
  {
    private static object locker = DatabaseLocker;

    public List<Image> GetByLocalSurveyInstanceId(int LocalSurveyInstanceId)
    {
      lock (locker)
      {
        try
        {
          SqlStatement = string.Format("select * from Image where UserGroupId = {0} and CompanyId = {1} and LocalSurveyInstanceId = {2}", SqlUoW.Sessions.UserGroupId, SqlUoW.Sessions.CompanyId, LocalSurveyInstanceId);
          return Database.Query<Image>(SqlStatement);
        }
        catch(Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in SqlImage Repository GetByLocalSurveyInstanceId executing SQL:  " + SqlStatement, ex);
        }

        return new List<Image>();
      }
    }

    public void UpdateImages(List<Image> images)
    {
      lock (locker)
      {
        // sqlite-net's UpdateAll runs all the row updates inside one transaction by default.
        Database.UpdateAll(images);
      }
    }
  }
}
