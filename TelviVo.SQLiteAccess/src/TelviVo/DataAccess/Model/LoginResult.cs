/*
 * Receives a token response whose snake_case names mirror the OAuth 2.0 fields. issued and expires
 * stay as unparsed strings.
 */
using System;


namespace TelviVo.DataAccess.Model
{
    public class LoginResult
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public Int64 expires_in { get; set; }
        public string refresh_token { get; set; }
        public int UserGroupId { get; set; }
        public bool IsSuperAdmin { get; set; }
        public bool IsAdmin { get; set; }
        public String issued { get; set; }
        public String expires { get; set; }
        /// <summary>
        /// Joins the type and the token with a space, so Bearer and abc123 give "Bearer abc123".
        /// </summary>
        public string BearerToken => token_type + " " + access_token;

    }
}
