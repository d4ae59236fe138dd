using System.Collections.Generic;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Entities;
using System.Threading.Tasks;
using TelviVo.DataAccess.Enums;

namespace TelviVo.DataAccess.Interfaces
{
    /// <summary>
    /// AdminRepository Interface.  Defines available methods.
    /// </summary>
    public interface IAdminRepository : IRepository<UserGroup>
    {
        /// <summary>
        /// Gets a list of Si7 instances that are available to this user.
        /// </summary>
        /// <param name="email">The email address of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>A list of available instances</returns>
        Task<List<AvailableInstance>> GetAvailableStiInstances(string email, string password);

        /// <summary>
        /// Session state exists.
        /// </summary>
        /// <returns>True if success.  Else false.</returns>
        bool SessionExists();
        /// <summary>
        /// Login to Si7 instance.
        /// </summary>
        /// <param name="username">The email address of the user.</param>
        /// <param name="url">The url of the server instance.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <param name="email">The email address of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="skipUserPermissions">True if user permissions are to be skipped.</param>
        /// <returns>LoginStatus result.</returns>
        LoginStatus Login(string username, string url, int companyId, string email, string password,
            bool skipUserPermissions = false);

        /// <summary>
        /// Refresh Toke method.
        /// </summary>
        /// <returns>True if success.  Else false.</returns>
        bool RefreshToken();

        /// <summary>
        /// Logout of an Si7 instance.  This clears the current session state.
        /// </summary>
        /// <returns>True if success.  Else false.</returns>
        bool Logout();

        /// <summary>
        /// Checks to see if this device's active network connection and that requests can or should be made to the internet (Xamarin.Essentials).
        /// </summary>
        /// <returns></returns>
        bool ConnectedToNetwork();

        /// <summary>
        /// Gets the device current position using Xamarin.Essentials(LocationAccuracy.Medium);
        /// </summary>
        /// <returns>Position object (Latitude, Longitude).</returns>
        Position GetCurrentPositionAsync();

        /// <summary>
        /// Clears the current session state.
        /// <para>This is used when user changes instances.</para>
        /// </summary>
        void RemoveCurrentSession();

        /// <summary>
        /// Gets the current device information.  See <see cref="DeviceInformation"/>
        /// </summary>
        /// <returns></returns>
        DeviceInformation GetDeviceInformation();

        /// <summary>
        /// Gets the last login date/time.
        /// </summary>
        /// <returns>DateTime that the user logged in.</returns>
        System.DateTime GetLastLoginTime();

        /// <summary>
        /// Gets the last refresh date/time.  This should be within the last 2 minutes.  Token lifetime is 30 minutes.
        /// </summary>
        /// <returns>DateTime that the token was last refreshed.</returns>
        System.DateTime GetLastRefreshTime();
    }
}
