/*
 * Carries navigation nodes and their per-user-group permissions out of the entity layer. The node
 * constructor copies its scalar fields and builds a new permission DTO for each of the entity's
 * permissions. Each of those uses the permission constructor below, so one call copies a node
 * together with all of its permissions. The parameterless constructors leave everything at
 * defaults, including a null permission collection.
 */
using TelviVo.DataModel.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviVo.DataModel.TransferObjects
{
    public class NavigationNodeDTO
    {
        public int NavigationNodeId { get; set; }

        public Guid NavigationNodeGuid { get; set; }

        public int SidebarId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Null when the node has no parent id. DisplayOrder is likewise nullable.
        /// </summary>
        public int? ParentNodeId { get; set; }

        public bool IsDisplayed { get; set; }

        public int? DisplayOrder { get; set; }

        public string NodeRoute { get; set; }

        public bool IsExternalRoute { get; set; }

        public bool IsSystem { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        public string Icon { get; set; }

        public ICollection<NavigationNodePermissionDTO> NavigationNodePermissions { get; set; }


        /// <summary>
        /// Leaves NavigationNodePermissions null, unlike the mapping constructor, which always
        /// creates a list.
        /// </summary>
        public NavigationNodeDTO() { }

        /// <summary>
        /// Needs a non-null entity and a non-null entity.NavigationNodePermissions, because LINQ's
        /// Select throws ArgumentNullException on a null source.
        /// </summary>
        public NavigationNodeDTO(NavigationNode entity)
        {
            NavigationNodeId = entity.NavigationNodeId;
            NavigationNodeGuid = entity.NavigationNodeGuid;
            SidebarId = entity.SidebarId;
            Name = entity.Name;
            ParentNodeId = entity.ParentNodeId;
            IsDisplayed = entity.IsDisplayed;
            DisplayOrder = entity.DisplayOrder;
            NodeRoute = entity.NodeRoute;
            IsExternalRoute = entity.IsExternalRoute;
            IsSystem = entity.IsSystem;
            Created = entity.Created;
            Modified = entity.Modified;
            CreatedByUserId = entity.CreatedByUserId;
            LastModifiedByUserId = entity.LastModifiedByUserId;
            Icon = entity.Icon;
            // ToList makes a new list of new DTOs. Later changes to the entity's permission
            // collection do not reach this DTO. For example, an entity with 3 permissions yields a
            // list of 3 NavigationNodePermissionDTO objects.
            NavigationNodePermissions = entity.NavigationNodePermissions.Select(navigationNodePermission => new NavigationNodePermissionDTO(navigationNodePermission)).ToList();
        }
    }

    /// <summary>
    /// Uses the same four-flag layout as ModulePermissionDTO, but scoped to a navigation node
    /// instead of a module.
    /// </summary>
    public class NavigationNodePermissionDTO
    {
        public int NavigationNodePermissionId { get; set; }

        public Guid NavigationNodePermissionGuid { get; set; }

        public int NavigationNodeId { get; set; }

        public int UserGroupId { get; set; }

        public bool Create { get; set; }

        public bool Read { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        public NavigationNodePermissionDTO()
        {
        }

        /// <summary>
        /// Copies all twelve fields one for one. The result has no nested objects to convert.
        /// </summary>
        public NavigationNodePermissionDTO(NavigationNodePermission entity)
        {
            NavigationNodePermissionId = entity.NavigationNodePermissionId;
            NavigationNodePermissionGuid = entity.NavigationNodePermissionGuid;
            NavigationNodeId = entity.NavigationNodeId;
            UserGroupId = entity.UserGroupId;
            Create = entity.Create;
            Read = entity.Read;
            Update = entity.Update;
            Delete = entity.Delete;
            Created = entity.Created;
            Modified = entity.Modified;
            CreatedByUserId = entity.CreatedByUserId;
            LastModifiedByUserId = entity.LastModifiedByUserId;
        }
    }
}
