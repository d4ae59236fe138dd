/*
 * Appends a table of user, company, app and device details to the feedback text and posts the
 * result as JSON to the company server. If the post fails or throws, the already enriched feedback
 * is stored as JSON in the local Feedbacks table. UploadFeedback later re-posts each stored row as
 * it is, without rebuilding the table, and deletes a row only after a successful post. Both paths
 * go through Send, which reports failure without trying when there is no network.
 */
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.Entities;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataModel.TransferObjects;
using System;
using System.Net.Http;
using System.Text;

namespace TelviVo.DataAccess.Repository
{
    public class FeedbackRepository : Repository<UserGroup>, IFeedbackRepository
    {
        public bool SendFeedback(FeedbackDTO feedback, string appVersionNumber = "Unknown", string appBuildNumber = "Unknown")
        {
            // Starts false so that an exception anywhere in the outer try returns false. An
            // exception there, including one thrown before the save step, means nothing is stored.
            bool success = false;
            try
            {
                var deviceInfo = this.UoW.Admins.GetDeviceInformation();

                var sb = new StringBuilder();
                sb.Append(feedback.Body);
                sb.Append("<br /><br /><table><tr><td>");
                sb.Append("User Name");
                sb.Append("</td><td>");
                // Looks up the user by the session's user group and falls back to "Unknown" when
                // none is found. Reading UserGroupId.Value throws if the session has no group,
                // which lands in the outer catch.
                sb.Append(Repository<UserGroup>.SqlUoW.Users.GetByUserGroupId(Repository<UserGroup>.SqlUoW.Sessions.UserGroupId.Value)?.Name ?? "Unknown");
                sb.Append("</td></tr><tr><td>");
                sb.Append("Email Address");
                sb.Append("</td><td>");
                sb.Append(SqlUoW.Sessions.Email);
                sb.Append("</td></tr><tr><td>");
                sb.Append("Company");
                sb.Append("</td><td>");
                sb.Append(Repository<UserGroup>.SqlUoW.Companies.GetById(Repository<UserGroup>.SqlUoW.Sessions.CompanyId)?.Name ?? "Unknown");
                sb.Append("</td></tr><tr><td>");
                sb.Append("SiteTools Version Number");
                sb.Append("</td><td>");
                sb.Append(appVersionNumber);
                sb.Append("</td></tr><tr><td>");
                sb.Append("SiteTools Build Number");
                sb.Append("</td><td>");
                sb.Append(appBuildNumber);
                sb.Append("</td></tr><tr><td>");
                sb.Append("Platform");
                sb.Append("</td><td>");
                // Platform and version name are joined with " - " into one cell.
                sb.Append(deviceInfo.Platform + " - " + deviceInfo.VersionName);
                sb.Append("</td></tr><tr><td>");
                sb.Append("OS Version");
                sb.Append("</td><td>");
                sb.Append(deviceInfo.Version);
                sb.Append("</td></tr><tr><td>");
                sb.Append("Idiom");
                sb.Append("</td><td>");
                sb.Append(deviceInfo.Idiom);
                sb.Append("</td></tr><tr><td>");
                sb.Append("Model");
                sb.Append("</td><td>");
                sb.Append(deviceInfo.Model);
                sb.Append("</td></tr></table>");
                // The body is overwritten on the caller's DTO, so the caller sees the enriched
                // text. The copy saved below also carries the table, so a later upload sends it
                // unchanged.
                feedback.Body = sb.ToString();

                // The subject is the company name, or "Unknown", followed by a fixed suffix.
                feedback.Subject = (Repository<UserGroup>.SqlUoW.Companies.GetById(Repository<UserGroup>.SqlUoW.Sessions.CompanyId)?.Name ?? "Unknown") + " SiteTools Feedback";
                feedback.From = Repository<UserGroup>.SqlUoW.Sessions.Email;
                // A separate try keeps a send exception from skipping the save below. The error is
                // logged and handled like a failed send.
                try
                {
                    success = Send(feedback);
                }
                catch (Exception ex)
                {
                    success = false;
                    this.UoW.Logs.LogMessage(new LogDTO
                    {
                        Message = "Exception in FeedbackRepository:SendFeedback method.",
                        Ex = ex
                    });
                }

                if (!success)
                {
                    // if we were unable to send the feedback, save it to the database. We will try again later when we have good data
                    SQLiteAccess.Interface.ISQLiteDatabaseBase test = Repository<UserGroup>.SqlUoW.Feedbacks;
                    // The whole DTO, including subject and sender, is serialized into Data, and
                    // the session's group and company ids are stored alongside it.
                    test.Add<Feedback>(new Feedback
                    {
                        UserGroupId = Repository<UserGroup>.SqlUoW.Sessions.UserGroupId.Value,
                        CompanyId = Repository<UserGroup>.SqlUoW.Sessions.CompanyId,
                        Data = JsonConvert.SerializeObject(feedback)
                    });
                }
            }
            catch (Exception e)
            {
                // Log in the database
                this.UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in FeedbackRepository:SendFeedback method.",
                    Ex = e
                });
            }

            return success;
        }

        public void UploadFeedback()
        {
            try
            {
                // lets see if we have any stored in the database to send  
                var data = Repository<UserGroup>.SqlUoW.Feedbacks.GetAll<Feedback>();
                // Rows whose send returns false stay for the next call. An exception stops the
                // loop and leaves the remaining rows stored, while rows already deleted stay
                // deleted.
                foreach (var item in data)
                {
                    // Data holds the JSON written by SendFeedback, so it deserializes back into
                    // the enriched DTO.
                    var dto = JsonConvert.DeserializeObject<FeedbackDTO>(item.Data);
                    if (Send(dto))
                    {
                        // if successful remove it
                        Repository<UserGroup>.SqlUoW.Feedbacks.Delete<Feedback>(item.Id);
                    }
                }
            }
            catch (Exception e)
            {
                // Log in the database
                this.UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in FeedbackRepository:UploadFeedback method.",
                    Ex = e
                });
            }
        }

        /// <summary>
        /// Blocks on the POST through .Result. It returns true only for a success status with
        /// content, and false when offline. Request exceptions propagate to the callers, which
        /// catch them.
        /// </summary>
        private bool Send(FeedbackDTO feedback)
        {
            if (this.UoW.Admins.ConnectedToNetwork())
            {
                // The endpoint path from the resources is appended to the session's company base
                // URL.
                string url = SqlUoW.Sessions.CompanyURL + Resources.SendFeedbackURL;

                StringContent content = new StringContent(JsonConvert.SerializeObject(feedback), Encoding.UTF8, Resources.MediaTypeJson);
                HttpResponseMessage response = StaticClient.PostAsync(url, content).Result;

                return response.IsSuccessStatusCode && response.Content != null;
            }

            return false;
        }
    }
}
