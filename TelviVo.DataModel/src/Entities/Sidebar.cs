/*
 * Models a named sidebar with a GUID and audit stamps, linked through SidebarUserGroup rows to
 * user groups, and to its navigation nodes.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class Sidebar
    {
        public int SidebarId { get; set; }
        public Guid SidebarGuid { get; set; }
        public string Name { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual ICollection<SidebarUserGroup> SidebarUserGroups { get; set; }
        public virtual ICollection<NavigationNode> NavigationNodes { get; set; }

        /// <summary>
        /// Both collections begin empty rather than null, so adding to them on a new sidebar needs
        /// no check.
        /// </summary>
        public Sidebar()
        {
            SidebarUserGroups = new HashSet<SidebarUserGroup>();
            NavigationNodes = new HashSet<NavigationNode>();
        }
    }
}
