/*
 * Stores a session for a user group: token and ticket strings, an expiration time and a creation
 * time.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class UserSession
    {
        public int UserSessionId { get; set; }
        public int UserGroupId { get; set; }
        public string Token { get; set; }
        public string Ticket { get; set; }
        public DateTimeOffset Expiration { get; set; }
        public DateTimeOffset Created { get; set; }
    }
}
