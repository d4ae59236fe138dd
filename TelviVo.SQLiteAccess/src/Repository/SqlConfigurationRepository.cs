/*
 * Inserts a Configuration through Add only when no row exists yet for that user group and company
 * pair. AddDefaultCompanyConfiguration walks the companies of a user, adding a default row where
 * none exists and otherwise filling a zero PlacesNearMeDistance. GetConfigurationForUser reads the
 * row for the session's ids.
 */
using TelviVo.DataModel.Entities;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Linq;
using UnitOfDistance = TelviVo.DataModel.Enum.UnitDistance;

namespace TelviVo.SQLiteAccess.Repository
{
  public class SqlConfigurationRepository : SQLiteDatabaseBase, ISqlConfigurationRepository
  {
    private static object locker = DatabaseLocker;


    public override int Add<T>(T entity)
    {
      try
      {
        lock (locker)
        {
          // Casting through object lets a generic T be tested as Configuration; any other type
          // falls back to the session's ids for the lookup.
          var configuration = (object)entity as Configuration;
          var item = Database.Query<Configuration>("select * from Configuration where UserGroupId = ? and CompanyId = ?",
                                                   configuration != null ? configuration.UserGroupId : SqlUoW.Sessions.UserGroupId,
                                                   configuration != null ? configuration.CompanyId : SqlUoW.Sessions.CompanyId).FirstOrDefault();
          // base.Add's result is returned only for a fresh insert; an existing row or a caught
          // exception yields 0.
          if (item == null)
            return base.Add(entity);
        }
      }
      catch (Exception ex)
      {
        SqlUoW.Logs.AddLog("Exception in SqlConfigurationRepository method override Add", ex);
      }
      return 0;
    }

    public Configuration GetConfigurationForUser()
    {
      lock (locker)
      {
        try
        {
          // sqlite-net turns this Where into SQL using the current session values. Null is
          // returned when no row exists or the query fails.
          return Database.Table<Configuration>().Where(x => x.UserGroupId == SqlUoW.Sessions.UserGroupId &&
                                                            x.CompanyId == SqlUoW.Sessions.CompanyId).FirstOrDefault();
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in Configuration Repository GetConfigurationForUser", ex);
        }

        return null;
      }
    }

    public void AddDefaultCompanyConfiguration(int userGroupId)
    {
      lock (locker)
      {
        try
        {
          var user = SqlUoW.Users.GetByUserGroupId(userGroupId);
          if (user != null)
          {
            foreach (var company in SqlUoW.Companies.GetByUser(user.Email, user.Password))
            {
              // The existence check uses the session's UserGroupId, and Add then repeats the check
              // with the new row's own ids before inserting.
              var config = Database.Query<Configuration>(string.Format("select * from configuration where UserGroupId = {0} and CompanyId = {1}", SqlUoW.Sessions.UserGroupId, company.Id)).FirstOrDefault();
              if (config == null)
              {
                // The defaults are 3 map rows, 3 recent-location rows, all three panels visible,
                // and places near me within 15 miles.
                Add(new Configuration
                {
                  CompanyId = company.Id,
                  UserGroupId = userGroupId,
                  MapDisplayRows = 3,
                  RecentLocationRows = 3,
                  MapIsVisible = true,
                  SearchIsVisible = true,
                  RecentLocationIsVisible = true,
                  PlacesNearMeDistance = 15,
                  PlacesNearMeUnitOfDistance = (int)UnitOfDistance.Miles
                });
              }
              else if (config.PlacesNearMeDistance == 0)
              {
                // A stored distance of 0 is replaced by 15 miles and written back through the base
                // Update; all other settings stay as stored.
                config.PlacesNearMeDistance = 15;
                config.PlacesNearMeUnitOfDistance = (int)UnitOfDistance.Miles;
                Update(config);
              }
            }
          }
        }
        catch (Exception ex)
        {
          SqlUoW.Logs.AddLog("Exception in Configuration Repository AddDefaultCompanyConfiguration", ex);
        }
      }

    }
  }
}
