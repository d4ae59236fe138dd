/*
 * Copies the link between a sidebar and a user group, with its Guid and audit stamps, out of the
 * SidebarUserGroup entity. The only constructor takes the entity, so every instance starts from
 * one; SidebarDTO builds one for each entity link.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class SidebarUserGroupDTO {
        public int SidebarUserGroupId { get; set; }
        public Guid SidebarUserGroupGuid { get; set; }
        public int SidebarId { get; set; }
        public int UserGroupId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        /// <summary>
        /// A null entity throws NullReferenceException on the first read.
        /// </summary>
        public SidebarUserGroupDTO(SidebarUserGroup entity) {
            this.SidebarUserGroupId = entity.SidebarUserGroupId;
            this.SidebarUserGroupGuid = entity.SidebarUserGroupGuid;
            this.SidebarId = entity.SidebarId;
            this.UserGroupId = entity.UserGroupId;
            this.Created = entity.Created;
            this.Modified = entity.Modified;
            this.CreatedByUserId = entity.CreatedByUserId;
            this.LastModifiedByUserId = entity.LastModifiedByUserId;
        }
    }
}
