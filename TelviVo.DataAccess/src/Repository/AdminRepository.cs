/*
 * Signs users in against a company's API and keeps the local SQLite session in step with the
 * result. GetAvailableStiInstances and GetLocalCompanies list the companies a user belongs to,
 * taken from the server when online and otherwise from SQLite. Login, RefreshToken and Logout
 * create, update or delete the single stored session through SqlUoW.Sessions. An offline login
 * writes a session whose refresh token is "Offline", and RefreshToken later swaps it for a real
 * token by posting the stored credentials. The login and refresh times used by Login's five-hour
 * check are read from Application.Current.Properties.
 */
#region namespaces

using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.Entities;
using TelviVo.SQLiteAccess.Tables;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using LoginResult = TelviVo.DataAccess.Model.LoginResult;
using TelviVo.DataModel.TransferObjects;
#endregion

namespace TelviVo.DataAccess.Repository
{
    /// <summary>
    /// Admin repository class to manage operation of admin module
    /// </summary>
    public class AdminRepository : Repository<UserGroup>, IAdminRepository
    {
        #region ctor
        public AdminRepository()
        {
        }
        #endregion ctor

        #region methods

        /// <summary>
        /// Get a list of all available instances a user is part of
        /// </summary>
        /// <param name="email">email address of the user</param>
        /// <param name="password">plain text password of the user</param>
        /// <returns>list of available sti instances</returns>
        public async Task<List<AvailableInstance>> GetAvailableStiInstances(string email, string password)
        {
            // Local companies are read first, so they are the fallback result whenever the server
            // call fails or the device is offline.
            var localInstances = GetLocalCompanies(email, password);
            // ConnectedToNetwork is outside the try below, so an exception from the network check
            // reaches the caller instead of falling back to the local list.
            if (ConnectedToNetwork())
            {
                var instances = new List<AvailableInstance>();
                try
                {
                    // Resources.TasServerURL is a format string that receives the email and the
                    // password as arguments 0 and 1.
                    var data = string.Format(Resources.TasServerURL, email, password);
                    using (var client = new HttpClient())
                    {
                        try
                        {
                            var response = await client.GetAsync(data);
                            if (response.IsSuccessStatusCode)
                            {
                                if (response.Content != null)
                                {
                                    instances = JsonConvert.DeserializeObject<List<AvailableInstance>>(await response.Content.ReadAsStringAsync());
                                    // An empty server list deletes any stored session, but the
                                    // method still goes on and returns the empty list.
                                    if (instances.Count == 0)
                                    {
                                        this.RemoveCurrentSession();
                                    }
                                    // Each server entry is paired with every local instance that
                                    // has the same company name, or with null when there is none.
                                    // The projection never reads the local match, so that match
                                    // only decides how many copies of the server entry are
                                    // produced. IsLoaded is not copied and is set in the loop
                                    // below.
                                    instances = instances.SelectMany(i => localInstances.Where(x => x.CompanyName == i.CompanyName).DefaultIfEmpty(), (i, l) => new AvailableInstance
                                    {
                                        ApiUrl = i.ApiUrl,
                                        CompanyId = i.CompanyId,
                                        CompanyName = i.CompanyName,
                                        Username = i.Username,
                                        InstanceId = i.InstanceId
                                    }).ToList();
                                    foreach (var instance in instances)
                                    {
                                        // Companies are matched on both name and API URL, so the
                                        // same name at a new URL gets its own new local row.
                                        var c = SqlUoW.Companies.GetByName(instance.CompanyName, instance.ApiUrl);
                                        if (c == null)
                                        {
                                            // A newly added company has no local data yet, so it
                                            // is reported as not loaded.
                                            c = SqlUoW.Companies.AddCompany(instance.CompanyName, instance.ApiUrl);
                                            instance.IsLoaded = false;
                                        }
                                        else
                                        {
                                            // The user row tells whether this company's data is
                                            // already stored on the device. A missing user counts
                                            // as not loaded.
                                            var user = SqlUoW.Users.GetByEmailPassword(email, password, c.Id);
                                            instance.IsLoaded = user?.CompanyIsLoaded ?? false;
                                        }
                                        // The server's CompanyId is replaced with the local SQLite
                                        // id, and that local id is the one Login later receives.
                                        instance.CompanyId = c.Id;

                                    }
                                    return instances;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // bad internet connection
                        }
                        // This is reached when the status is not a success, when the content is
                        // null, or after the inner catch. The outer catch logs it, and the method
                        // then returns the local list.
                        throw new Exception("Unable to get response from the TAS Server");
                    }
                }
                catch (Exception ex)
                {
                    UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in AdminRepository.GetAvailableStiInstances", Ex = ex });
                }
            }
            return localInstances;
        }

        /// <summary>
        /// Check if session exists
        /// </summary>
        /// <returns></returns>
        public bool SessionExists()
        {
            return SqlUoW.Sessions.SessionExists();
        }

        /// <summary>
        /// Login user
        /// </summary>
        /// <param name="username">user's email address</param>
        /// <param name="url">Cotnains the URL where API calls should be made</param>
        /// <param name="companyId">the id of the company</param>
        /// <param name="email">email address of the user</param>
        /// <param name="password">plain text password of the user</param>
        public LoginStatus Login(string username, string url, int companyId, string email, string password, bool skipUserPermissions = false)
        {
            // Every exception is turned into LoginStatus.Error by the outer catch. Parse failures
            // in the password-reset branch end up there too.
            try
            {
                // The online branch always returns, so the offline lookup below runs only when
                // there is no connection.
                if (DependencyService.Get<INetworkConnection>().IsConnected)
                {
                    try
                    {
                        // Both times fall back to DateTime.Now when they are missing, so a first
                        // login gets a gap of about zero. Example: a login at 08:00 followed by a
                        // refresh at 13:30 gives 5.5 hours, which returns SessionExpired.
                        var sessionTime = GetLastRefreshTime() - GetLastLoginTime();
                        if (sessionTime.TotalHours >= 5)
                        {
                            return LoginStatus.SessionExpired;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    using (var client = new HttpClient())
                    {
                        // 360000 ms is a six-minute timeout.
                        client.Timeout = TimeSpan.FromMilliseconds(360000);
                        if (skipUserPermissions)
                        {
                            client.DefaultRequestHeaders.Add("SkipUserPermissions", "SkipUserPermissions");
                        }
                        var data = string.Format(Resources.TokenParameters, username, password);
                        // .Result blocks the calling thread until the token request finishes.
                        var response = client.PostAsync(url + "/token", new StringContent(data, Encoding.UTF8, Resources.MediaTypeJson)).Result;
                        
                        if (response.IsSuccessStatusCode)
                        {
                            if (response.Content != null)
                            {
                                // The leading dots are removed from the ".issued" and ".expires"
                                // keys so they map onto LoginResult's issued and expires
                                // properties. The replace runs on the whole response text.
                                var result = JsonConvert.DeserializeObject<LoginResult>(response.Content.ReadAsStringAsync().Result.Replace(".issued", "issued").Replace(".expires", "expires"));
                                // Only one session is kept. A new one stores the email, password
                                // and username, while an update changes only the token data, URL
                                // and company.
                                if (!SqlUoW.Sessions.SessionExists())
                                {
                                    SqlUoW.Sessions.CreateSession(result, email, password, url, username, companyId);
                                }
                                else
                                {
                                    SqlUoW.Sessions.UpdateSession(result, url, companyId);
                                }

                                // The session is stored before these calls run.
                                UoW.UserGroups.ValidateUser(result.UserGroupId);

                                SqlUoW.Configurations.AddDefaultCompanyConfiguration(result.UserGroupId);
                                UpdateClient();
                                return LoginStatus.Success;
                            }
                        }

                        // Failed responses carry an error body with error and error_description.
                        var apiError = JsonConvert.DeserializeObject<ApiError>(response.Content.ReadAsStringAsync().Result);
                        if (apiError.error == "Password Reset")
                        {
                            var result = new LoginResult();
                            // The password-reset session is built locally and runs for five
                            // minutes from now.
                            result.issued = $"{DateTimeOffset.Now:ddd, dd MMM yyyy HH:mm:ss} GMT";
                            result.expires = $"{DateTimeOffset.Now.AddMinutes(5):ddd, dd MMM yyyy HH:mm:ss} GMT";
                            // The description is split on '/'. The last segment is parsed as the
                            // user group id and the one before it becomes the reset token.
                            // Example: "a/tok/42" gives the token "tok" and group 42. A
                            // non-numeric last segment throws, and the outer catch returns Error.
                            var error = apiError.error_description.Split('/');
                            result.UserGroupId = Int32.Parse(error[error.Length - 1]);
                            SqlUoW.Sessions.CreateSession(result, email, password, url, username, companyId);
                            SqlUoW.Sessions.ResetToken = error[error.Length - 2];
                            return LoginStatus.ResetPassword;
                        }
                        else if (response.Content != null && response.StatusCode == System.Net.HttpStatusCode.BadRequest && apiError.error_description == "The username or password is incorrect.")
                        {
                            RemoveCurrentSession();
                            return LoginStatus.InvalidCredentials;
                        }
                        // Every other server error is logged and reported as Error.
                        UoW.Logs.LogMessage(new LogDTO() { Message = apiError.error + " -  Description: " + apiError.error_description });
                        return LoginStatus.Error;

                    }
                }
                // An offline login is allowed only if this company's data was already loaded for
                // these credentials.
                var user = SqlUoW.Users.GetByEmailPassword(email, password, companyId);
                if (user != null && user.CompanyIsLoaded)
                {
                    // The placeholder session already expired a day ago and uses "Offline" as its
                    // tokens. RefreshToken detects that marker and signs in again with the stored
                    // credentials.
                    var result = new LoginResult
                    {
                        access_token = "Offline",
                        expires_in = long.MinValue,
                        expires = $"{DateTimeOffset.Now.AddDays(-1):ddd, dd MMM yyyy HH:mm:ss} GMT",
                        issued = $"{DateTimeOffset.Now:ddd, dd MMM yyyy HH:mm:ss} GMT",
                        IsAdmin = false, //to avoid user permissions check
                        IsSuperAdmin = false,
                        refresh_token = "Offline",
                        token_type = "",
                        UserGroupId = user.UserGroupId
                    };
                    if (SqlUoW.Sessions.SessionExists())
                    {
                        SqlUoW.Sessions.UpdateSession(result, url, companyId);
                    }
                    else
                    {
                        SqlUoW.Sessions.CreateSession(result, email, password, url, username, companyId);
                    }
                    return LoginStatus.Success;
                }
                return LoginStatus.Error;
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO() { Ex = ex, Message = "Exception in AdminRepository:Login." });
                return LoginStatus.Error;
            }

        }

        /// <summary>
        /// Logout the user
        /// </summary>
        /// <returns></returns>
        public bool Logout()
        {
            // Returns true only when no session remains after the removal.
            try
            {
                // The removal goes through the unit of work's admin repository rather than this
                // instance.
                UoW.Admins.RemoveCurrentSession();
                return !SqlUoW.Sessions.SessionExists();
            }
            catch (Exception ex)
            {
                // A new UoW is constructed just to write the log entry.
                new UoW.UoW().Logs.LogMessage(new LogDTO() { Message = "Exception in AdminRepository.Logout", Ex = ex });
                return false;
            }
        }

        /// <summary>
        /// Refresh the AccessToken of the API
        /// </summary>
        /// <returns>True if refresh was successfull, otherwise false</returns>
        public bool RefreshToken()
        {
            // The "Refresh" message is sent before anything else, even when no session exists.
            MessagingCenter.Send(this, "Refresh");

            if (SqlUoW.Sessions.SessionExists())
            {
                using (var client = new HttpClient())
                {
                    string data;
                    HttpResponseMessage response;
                    // The offline marker is matched case-insensitively. In that case the stored
                    // username and password are posted as JSON, just as Login does.
                    if (SqlUoW.Sessions.RefreshToken.ToLower().Equals("offline"))
                    {
                        data = string.Format(Resources.TokenParameters, SqlUoW.Sessions.Username, SqlUoW.Sessions.Password);
                        response = client.PostAsync(SqlUoW.Sessions.CompanyURL + "/token", new StringContent(data, Encoding.UTF8, Resources.MediaTypeJson)).Result;
                    }
                    else
                    {
                        // Otherwise the stored refresh token is posted form-urlencoded to the same
                        // /token endpoint.
                        data = string.Format(Resources.TokeRefreshParametes, SqlUoW.Sessions.RefreshToken);
                        response = client.PostAsync(SqlUoW.Sessions.CompanyURL + "/token", new StringContent(data, Encoding.UTF8, Resources.FormUrlencoded)).Result;
                    }

                    // Exceptions from the blocking PostAsync are not caught here and propagate to
                    // the caller.
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.Content != null)
                        {
                            var result = JsonConvert.DeserializeObject<LoginResult>(response.Content.ReadAsStringAsync().Result.Replace(".issued", "issued").Replace(".expires", "expires"));
                            // The stored URL and company id are written back unchanged, so only
                            // the token data is updated.
                            SqlUoW.Sessions.UpdateSession(result, SqlUoW.Sessions.CompanyURL, SqlUoW.Sessions.CompanyId);
                            UpdateClient();
                            // here we need to update when was last refresh! Because it'll be used in login by checking last login and last refresh token
                            // The defference shouldn't be greater than 5 hours
                            MessagingCenter.Send(this, "UpdateLastRefreshToken");
                            return true;
                        }
                    }

                }
            }


            // False covers three cases: no session, a failed status, or null content.
            return false;
        }

        /// <summary>
        /// Remove current session
        /// </summary>
        public void RemoveCurrentSession()
        {
            // Calling this when no session exists does nothing.
            if (SqlUoW.Sessions.SessionExists())
            {
                SqlUoW.Sessions.Delete();
            }
        }

        /// <summary>
        /// Connected to network
        /// </summary>
        /// <returns></returns>
        public bool ConnectedToNetwork()
        {
            try
            {
                return DependencyService.Get<INetworkConnection>().IsConnected;
            }
            catch (Exception ex)
            {
                // A failure while logging is ignored so that the original exception is still the
                // one rethrown.
                try
                {
                    UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in ConnectedToNetwork", Ex = ex });
                }
                catch (Exception) { }
                throw ex;
            }
        }

        /// <summary>
        /// Get current position
        /// </summary>
        /// <returns></returns>
        public Position GetCurrentPositionAsync()
        {
            // The method blocks on the platform task despite its Async name and returns the
            // position synchronously.
            return DependencyService.Get<ICurrentPosition>().GetCurrentPositionAsync().Result;
        }

        /// <summary>
        /// Get device information
        /// </summary>
        /// <returns></returns>
        public DeviceInformation GetDeviceInformation()
        {
            // The platform IDeviceInfo implementation is resolved through DependencyService on
            // every call.
            return DependencyService.Get<IDeviceInfo>().GetInformation();
        }


        #region privates

        /// <summary>
        /// Get all local companies
        /// </summary>
        /// <param name="email">email address</param>
        /// <param name="password">plain text password</param>
        /// <returns></returns>
        private List<AvailableInstance> GetLocalCompanies(string email, string password)
        {
            var localInstances = new List<AvailableInstance>();
            // Companies come only from SQLite, so this works without a network connection.
            var companies = SqlUoW.Companies.GetByUser(email, password);
            foreach (var company in companies)
            {
                // The user row can be missing, which leaves Username null and IsLoaded false.
                var user = SqlUoW.Users.GetByEmailPassword(email, password, company.Id);
                localInstances.Add(new AvailableInstance()
                {
                    Username = user?.UserName,
                    ApiUrl = company.ApiUrl,
                    CompanyName = company.Name,
                    CompanyId = company.Id,
                    IsLoaded = user?.CompanyIsLoaded ?? false,
                });
            }
            return localInstances;
        }

        /// <summary>
        /// Returns the time the user credentials was last verified by the server
        /// </summary>
        /// <returns></returns>
        public DateTime GetLastLoginTime()
        {
            try
            {
                // A missing key throws and a value that is not a DateTime fails the cast. Both
                // cases, like a null value, fall back to the current time.
                return Application.Current.Properties["LastLoginTime"] == null ? DateTime.Now :
                             (DateTime)Application.Current.Properties["LastLoginTime"];
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Returns the last time the SessionToken was refreshed
        /// </summary>
        /// <returns></returns>
        public DateTime GetLastRefreshTime()
        {
            try
            {
                // The fallback rules are the same as in GetLastLoginTime, so when both values are
                // missing Login sees an interval of about zero.
                return Application.Current.Properties["LastRefreshTime"] == null ? DateTime.Now :
                             (DateTime)Application.Current.Properties["LastRefreshTime"];
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }
        #endregion privates

        #endregion methods
    }
}
