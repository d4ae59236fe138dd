/*
 * Turns a Sidebar entity into a transfer record. Scalars are copied, and each user-group link and
 * navigation node is converted through its own DTO constructor. The only constructor needs the
 * entity, so an instance can't be made empty.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.DataModel.TransferObjects {
    public class SidebarDTO {
        public int SidebarId { get; set; }
        public Guid SidebarGuid { get; set; }
        public string Name { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public ICollection<SidebarUserGroupDTO> SidebarUserGroups { get; set; }
        public ICollection<NavigationNodeDTO> NavigationNodes { get; set; }

        public SidebarDTO(Sidebar entity) {
            this.SidebarId = entity.SidebarId;
            this.SidebarGuid = entity.SidebarGuid;
            this.Name = entity.Name;
            this.Created = entity.Created;
            this.Modified = entity.Modified;
            this.CreatedByUserId = entity.CreatedByUserId;
            this.LastModifiedByUserId = entity.LastModifiedByUserId;

            // Select followed by ToList runs at once and builds new lists, so later changes to the
            // entity's collections don't reach this object; a null collection makes Select throw
            // ArgumentNullException.
            this.SidebarUserGroups = entity.SidebarUserGroups.Select(sidebarUserGroup => {
                return new SidebarUserGroupDTO(sidebarUserGroup);
            }).ToList();

            this.NavigationNodes = entity.NavigationNodes.Select(navigationNode => {
                return new NavigationNodeDTO(navigationNode);
            }).ToList();
        }

    }
}
