/*
 * Stores a past password and its salt as byte arrays, linked to a user group by a nullable key,
 * with its creation time.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class UserPasswordHistory
    {
        public int UserPasswordHistoryId { get; set; }
        public Nullable<int> UserGroupId { get; set; }
        public byte[] Password { get; set; }
        public byte[] Salt { get; set; }
        public DateTimeOffset Created { get; set; }

        public virtual UserGroup UserGroup { get; set; }
    }
}
