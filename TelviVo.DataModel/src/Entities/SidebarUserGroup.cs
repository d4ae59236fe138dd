/*
 * Joins one sidebar to one user group by integer keys, with its own GUID and audit stamps and a
 * navigation back to the sidebar.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class SidebarUserGroup
    {
        public int SidebarUserGroupId { get; set; }
        public Guid SidebarUserGroupGuid { get; set; }
        public int SidebarId { get; set; }
        public int UserGroupId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual Sidebar Sidebar { get; set; }
    }
}
