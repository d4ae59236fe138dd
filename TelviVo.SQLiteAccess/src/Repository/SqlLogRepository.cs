/*
 * Builds an error log entry prefixed with the session's user, company and platform, serializes it
 * to JSON and saves it as a Log row with a UTC time. The lookups and the insert all run inside one
 * lock.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Extensions;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;
using System;
using Xamarin.Forms;
using OperatingSystem = TelviVo.DataModel.Enum.OperatingSystem;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlLogRepository : SQLiteDatabaseBase, ISqlLogRepository
    {
        /// <summary>
        /// This is the shared DatabaseLocker, so the lock also blocks other repositories that lock
        /// on it.
        /// </summary>
        private static object locker = DatabaseLocker;

        public void AddLog(string message, Exception ex)
        {
            lock (locker)
            {
                var company = SqlUoW.Companies.GetById(SqlUoW.Sessions.CompanyId);

                // A null user group id becomes 0 here. Name is read from both lookups, so both
                // must be found.
                var user = SqlUoW.Users.GetByUserGroupId(SqlUoW.Sessions.UserGroupId.GetValueOrDefault());


                var info = "User - " + user.Name + ":" + SqlUoW.Sessions.UserGroupId + " : " +
                           "Company - " + company.Name + " : " +
                           "Operating System - " +
                           (Device.RuntimePlatform ==
                            OperatingSystem.Android
                                ? OperatingSystem.Android
                                : OperatingSystem.iOS) + " : " + "Error - ";

                var log = new LogDTO()
                {
                    Message = info + message,
                    Ex = ex?.GetFistException()
                };
                // Ignore skips properties that point back to an object already being written, so a
                // cyclic exception graph does not make serialization throw.
                var data = JsonConvert.SerializeObject(log, Formatting.None,
                    new JsonSerializerSettings() {ReferenceLoopHandling = ReferenceLoopHandling.Ignore});
                SqlUoW.Logs.Add(new Log()
                {
                    Data = data,
                    ExceptionDate = DateTimeOffset.UtcNow
                });
            }
        }
    }
}
