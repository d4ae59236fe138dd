/*
 * Session contract that exposes session state as properties. Company URL and id, credentials, user
 * group, reset token and module content id are settable. Tokens, expiry, admin flags and company
 * name are read-only. CreateSession and UpdateSession take a LoginResult with company details,
 * while Update, Delete and SessionExists take no arguments.
 */
using TelviVo.DataAccess.Model;
using System;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlSessionRepository : ISQLiteDatabaseBase
    {
        string CompanyURL { get; set; }

        int CompanyId { get; set; }

        string CompanyName { get; }

        string Email { get; set; }

        string Username { get; set; }

        string Password { get; set; }

        long? ExpiresIn { get; }

        string RefreshToken { get; }

        int? UserGroupId { get; set; }

        bool? IsAdmin { get; }

        bool? IsSuperAdmin { get; }

        string BearerToken { get; }

        string ResetToken { get; set; }

        DateTimeOffset Expires { get; }

        int? ModuleContentId { get; set; }

        void CreateSession(LoginResult result, string email, string password, string companyUrl, string userName, int companyId);
        void UpdateSession(LoginResult result, string companyUrl, int companyId);
        void Update();
        void Delete();
        bool SessionExists();

        bool UserIsAdmin();

    }
}
