/*
 * Extends the generic UserGroup repository with user lookup, validation and loading. It also
 * covers setting a password, requesting a reset, checking password complexity, and a permission
 * update that returns a bool.
 */
using TelviVo.DataModel.Entities;
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IUserGroupRepository : IRepository<UserGroup>
    {
        UserGroup GetUserGroupById(int userGroupId, bool saveOfflineCopy = false);
        void ValidateUser(int userGroupId);
        void LoadUserGroup();
        /// <summary>
        /// Setting a password takes a reset token and a company URL alongside the new password.
        /// </summary>
        bool SetPassword(int userGroupId, string newPassword, string resetToken, string companyUrl);
        string ForgotPassord(string email, string companyUrl);
        Task<string> ValidatePasswordComplexity(string currentPassword, string password, string confirmPassword);
        bool UpdateUserPermissions();
    }
}
