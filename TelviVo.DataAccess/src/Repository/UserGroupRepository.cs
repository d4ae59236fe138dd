/*
 * Reads user groups from the company server and mirrors them into local user records.
 * LoadUserGroup stores the full list returned by GetAll. GetUserGroupById prefers the locally
 * stored copy and asks the server only when there is none, optionally saving the server's answer.
 * ValidateUser creates or refreshes the local user from the session's credentials. The password
 * and permission methods call company endpoints and reduce the outcome to a bool or a message
 * string. All calls except ValidatePasswordComplexity block on .Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Entities;
using Newtonsoft.Json;
using Xamarin.Forms;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Repository
{
    /// <summary>
    /// Deserialization target for the list response, which carries its user groups in a top-level
    /// value field.
    /// </summary>
    public class UserGroupList
    {
        public List<UserGroup> value;
    }

    public class UserGroupRepository : Repository<UserGroup>, IUserGroupRepository
    {
        #region Public Functions

        /// <summary>
        /// Unlike GetAll, this throws when offline. A server error still leads to AddUsers being
        /// called with an empty list.
        /// </summary>
        public void LoadUserGroup()
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                //Company UserGroup
                var userGroups = GetAll().ToList();

                SqlUoW.Users.AddUsers(userGroups);
            }
            else
                throw new Exception("No Network Connection");
        }

        /// <summary>
        /// Returns an empty query when offline or on a non-success status. The list is held in
        /// memory, so any further LINQ runs locally and not on the server.
        /// </summary>
        public override IQueryable<UserGroup> GetAll()
        {
            if (UoW.Admins.ConnectedToNetwork()) //If network available then collect from server
            {
                //User Groups
                string url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.API, "UserGroups") + "?$expand=Groups";

                // .Result blocks the calling thread until the response arrives.
                var response = GetClient().GetAsync(url).Result;

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    UserGroupList userGroups = JsonConvert.DeserializeObject<UserGroupList>(response.Content.ReadAsStringAsync().Result);

                    return userGroups.value.AsQueryable();
                }
                else
                    return new List<UserGroup>().AsQueryable();
            }
            else
                return new List<UserGroup>().AsQueryable();
        }


        /// <summary>
        /// A local copy wins even when online, so the server is asked only for groups not stored
        /// yet. The result is null when neither source has the group. With saveOfflineCopy, the
        /// fetched group is stored so the next call is served locally.
        /// </summary>
        public UserGroup GetUserGroupById(int userGroupId, bool saveOfflineCopy = false)
        {
            var userGroup = GetUserByIdFromLocalStorage(userGroupId);
            
            if (userGroup == null && UoW.Admins.ConnectedToNetwork())
            {
                userGroup = LoadUserGroupById(userGroupId);

                if (saveOfflineCopy && userGroup != null)
                {
                    var userGroups = new List<UserGroup> { userGroup };

                    SqlUoW.Users.AddUsers(userGroups);
                }
            }

            return userGroup;
        }


        /// <summary>
        /// New users get the group's JSON in Data. Existing users keep their Data and only take the
        /// current session's fields.
        /// </summary>
        public void ValidateUser(int userGroupId)
        {
            //Add/Update Users
            var user = SqlUoW.Users.GetByUserGroupId(userGroupId);
            if (user == null)
            {
                var usergroup = GetUserGroupById(userGroupId);
                // If the group is found neither locally nor online, usergroup is null and Data
                // becomes the JSON text "null". Later local lookups then deserialize that to null.
                user = new User()
                {
                    CompanyId = SqlUoW.Sessions.CompanyId,
                    Email = SqlUoW.Sessions.Email,
                    Password = SqlUoW.Sessions.Password,
                    UserGroupId = userGroupId,
                    UserName = SqlUoW.Sessions.Username,
                    Data = JsonConvert.SerializeObject(usergroup)
                };
                SqlUoW.Users.Add(user);
            }
            else
            {
                //Update User
                user.CompanyId = SqlUoW.Sessions.CompanyId;
                user.Email = SqlUoW.Sessions.Email;
                user.Password = SqlUoW.Sessions.Password;
                user.UserGroupId = userGroupId;
                user.UserName = SqlUoW.Sessions.Username;
                SqlUoW.Users.Update(user);
            }
        }

        #endregion Public Functions


        #region Change Password Functionality
        /// <summary>
        /// Uses its own HttpClient with only a JSON Accept header instead of GetClient. There is no
        /// catch block, so network exceptions reach the caller after the finally disposes the
        /// client.
        /// </summary>
        public bool SetPassword(int userGroupId, string newPassword, string resetToken, string companyUrl)
        {        
            if (UoW.Admins.ConnectedToNetwork()) //If network available then collect from server
            {         
                HttpClient _httpClient = new HttpClient();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(Resources.MediaTypeJson));

                try
                {
                    var url = companyUrl + Resources.SetPasswordWithTokenURL;
                    string postData = JsonConvert.SerializeObject(new { Token = resetToken, NewPassword = newPassword, GroupId = userGroupId });

                    var response = _httpClient.PostAsync(url, new StringContent(postData, Encoding.UTF8, Resources.MediaTypeJson)).Result;

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        return true;
                    }

                }
                finally
                {
                    // Runs on every path, including the return true and any exception.
                    _httpClient.Dispose();
                }
            }

            return false;
        }
        #endregion

        #region Forgot Password Functionality
        /// <summary>
        /// Returns the server's body text whether the status succeeded or not. Fixed messages are
        /// used only for the offline case and for exceptions.
        /// </summary>
        public string ForgotPassord(string email, string companyUrl)
        {
            if (UoW.Admins.ConnectedToNetwork()) //If network available then collect from server
            {
                using (HttpClient _httpClient = new HttpClient())
                {
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(Resources.MediaTypeJson));
                    try
                    {
                        var url = companyUrl + Resources.ForgotPasswordURL;
                        string postData = JsonConvert.SerializeObject(new { Email = email });

                        var response = _httpClient.PostAsync(url, new StringContent(postData, Encoding.UTF8, Resources.MediaTypeJson)).Result;

                        if (response.IsSuccessStatusCode && response.Content != null)
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                    catch (Exception ex)
                    {
                        UoW.Logs.LogMessage(new LogDTO { Message = "Exception UserGroupRepository ForgotPassword for " + email, Ex = ex });
                        return "Error connecting to server. Try again at a later time.";
                    }
                }
            }

            return "Not connected to Network";
        }
        #endregion

        #region Private Funtions

        /// <summary>
        /// For userGroupId 42 the path ends with UserGroups followed by (42)?$expand=Groups.
        /// Returns null on a non-success status or when offline; network exceptions are not caught
        /// here.
        /// </summary>
        UserGroup LoadUserGroupById(int userGroupId)
        {
            if (UoW.Admins.ConnectedToNetwork()) //If network available then collect from server
            {
                var response = GetClient().GetAsync(SqlUoW.Sessions.CompanyURL + string.Format(Resources.API, "UserGroups") + string.Format("({0})?$expand=Groups", userGroupId)).Result;

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    UserGroup userGroup = JsonConvert.DeserializeObject<UserGroup>(response.Content.ReadAsStringAsync().Result);

                    return userGroup;
                }                               
            }

            return null;          
        }

        /// <summary>
        /// If Data is blank, builds a partial group from the stored id, name and email only.
        /// Otherwise it deserializes Data, and a parse failure yields null, just as for a missing
        /// user.
        /// </summary>
        UserGroup GetUserByIdFromLocalStorage(int userGroupId)
        {
            User user = SqlUoW.Users.GetByUserGroupId(userGroupId);

            if (user != null)
            {
                if (string.IsNullOrWhiteSpace(user.Data))
                {
                    return new UserGroup
                    {
                        UserGroupId = user.UserGroupId,
                        Name = user.Name,
                        Email = user.Email,
                    };
                }
                else
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<UserGroup>(user.Data);
                    }
                    catch { }
                }
            }

            return null;
        }
        #endregion Private Funtions

        #region Change Password Functionality to support Plugins
        /// <summary>
        /// Reads the session's UserGroupId.Value, which throws when there is no id; that exception
        /// is caught and reported as the failure message. On success, the new password is also
        /// saved on the local user.
        /// </summary>
        public async Task<string> ValidatePasswordComplexity(string currentPassword, string password, string confirmPassword)
        {
            if (UoW.Admins.ConnectedToNetwork()) //If network available then collect from server
            {
                try
                {
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.ValidatePasswordComplexityURL, SqlUoW.Sessions.UserGroupId.Value);

                    string postData = JsonConvert.SerializeObject(new { CurrentPassword = currentPassword, Password = password, ConfirmPassword = confirmPassword, ResetPassword = false });
                    var response = await GetClient().PostAsync(url, new StringContent(postData, Encoding.UTF8, Resources.MediaTypeJson));

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        //Save password locally
                        var user = SqlUoW.Users.GetByUserGroupId(SqlUoW.Sessions.UserGroupId.Value);
                        user.Password = password;
                        SqlUoW.Users.Update(user);
                        return "Success";
                    }

                    // On a non-success status, the server's body becomes the message returned to
                    // the caller.
                    return response.Content.ReadAsStringAsync().Result;
                }             
                catch (Exception ex)
                {        
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception UserGroupRepository ChangePassword for " + SqlUoW.Sessions.Username, Ex = ex });
                    return "Failure changing Password. Try again at a later time.";
                }
            }

            return "Not connected to Network";
        }
        #endregion

        #region Update User Permissions to support Plugins

        /// <summary>
        /// True only for a success status; the response body is ignored. Exceptions are logged and
        /// reported as false.
        /// </summary>
        public bool UpdateUserPermissions()
        {
            if (UoW.Admins.ConnectedToNetwork()) //If network available then collect from server
            {
                try
                {
                    var url = SqlUoW.Sessions.CompanyURL + Resources.UpdateUserPermissionsURL;
                    var response = GetClient().GetAsync(url).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception UserGroupRepository UpdateUserPermissions for " + SqlUoW.Sessions.Username, Ex = ex });
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
