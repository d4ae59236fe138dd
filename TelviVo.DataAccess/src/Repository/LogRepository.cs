/*
 * Sends error log entries to the company server's log endpoint, with a prefix giving the time,
 * user, company and platform. When the device is offline, or anything throws while the entry is
 * prepared, the serialized entry is stored in the local Logs table instead. UploadLogs later
 * replays the stored entries on a background task and deletes each one the server accepts.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using TelviVo.DataModel.Enum;
using Newtonsoft.Json;
using Xamarin.Forms;
using TelviVo.DataAccess.Extensions;
using TelviVo.DataAccess.Properties;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using OperatingSystem = TelviVo.DataModel.Enum.OperatingSystem;

namespace TelviVo.DataAccess.Repository
{
    public class LogRepository : Repository<LogDTO>, ILogRepository
    {
        #region Methods

        /// <summary>
        /// Changes the passed dto in place. The message gets the context prefix, and Ex is replaced
        /// by a new Exception that keeps only the message from GetFistException. CategoryId is set
        /// to 3, and EventId to 100 without an exception or 101 with one.
        /// </summary>
        public void LogMessage(LogDTO dto)
        {
            var json = "";

            try
            {
                var company = SqlUoW.Companies.GetById(SqlUoW.Sessions.CompanyId);
                var user = SqlUoW.Users.GetByUserGroupId(SqlUoW.Sessions.UserGroupId.Value);

                var additionalInformation = DateTime.Now.ToString("MMM dd, yyyy hh:mm:ss") +
                    " : User - " + user.Name +
                    ":" + SqlUoW.Sessions.UserGroupId.ToString() +
                    " : Company - " + company.Name +
                    " : Operating System - " + (Device.RuntimePlatform == OperatingSystem.Android ? OperatingSystem.Android : OperatingSystem.iOS) +
                    " : Error - ";
                dto.Message = additionalInformation + dto.Message;
                if (dto.Ex != null)
                {
                    dto.Ex = new Exception(dto.Ex.GetFistException().Message);
                }
                dto.CategoryId = 3;
                dto.EventId = dto.Ex == null ? 100 : 101;
                json = JsonConvert.SerializeObject(dto);

                if (UoW.Admins.ConnectedToNetwork())
                {
                    // When online but without a CompanyURL, the entry is neither sent nor stored.
                    if (string.IsNullOrEmpty(SqlUoW.Sessions.CompanyURL))
                    {
                        return;
                    }

                    var url = SqlUoW.Sessions.CompanyURL + Resources.LogErrorMessageURL;

                    if (dto != null)
                    {
                        // The post is started without waiting for it, and its result is not
                        // checked here.
                        GetClient().PostAsync(url, new StringContent(json, Encoding.UTF8, Resources.MediaTypeJson));
                    }
                }
                else
                {
                    SqlUoW.Logs.Add(new SQLiteAccess.Tables.Log { Data = json });
                }
            }
            catch
            {
                // json is filled only once serialization is reached, so a failure before that
                // point stores the initial value.
                SqlUoW.Logs.Add(new SQLiteAccess.Tables.Log { Data = json });
            }
        }

        /// <summary>
        /// Returns at once while a thread-pool task posts each stored entry in turn, blocking on
        /// each response. Entries the server rejects remain for the next call, and exceptions
        /// inside the task do not reach the caller.
        /// </summary>
        public void UploadLogs()
        {
            Task.Run(() =>
            {
                var logs = SqlUoW.Logs.GetAll<SQLiteAccess.Tables.Log>();

                var url = SqlUoW.Sessions.CompanyURL + Resources.LogErrorMessageURL;
                foreach (var log in logs)
                {
                    var response = this.GetClient().PostAsync(url, new StringContent(log.Data, Encoding.UTF8, Resources.MediaTypeJson)).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        SqlUoW.Logs.Delete<SQLiteAccess.Tables.Log>(log.Id);
                    }
                }
            });
        }

        #endregion Methods
    }
}
