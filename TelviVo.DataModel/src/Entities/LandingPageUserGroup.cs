/*
 * Links a LandingPage to a UserGroupId that may be null. It has a navigation back to LandingPage
 * but none to a user group, and it compares by reference.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class LandingPageUserGroup
    {
		public int LandingPageUsergroupId { get; set; }
		public Guid LandingPageUsergroupGuid { get; set; }
		public int LandingPageId { get; set; }
		public Nullable<int> UserGroupId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public Int32 CreatedByUserId { get; set; }
		public Int32 LastModifiedByUserId { get; set; }
        public virtual LandingPage LandingPage { get; set; }
    }
}
