/*
 * Defines the entity that links one UserGroupId to one ModuleAttribute, identified by
 * ModuleAttributePermissionId, with created and modified fields. It has a Guid generated on first
 * read and a hash over ModuleAttributeId, UserGroupId and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class ModuleAttributePermission : IEntity, IMetaGuid
    {
        public int ModuleAttributePermissionId { get; set; }
        public Guid ModuleAttributePermissionGuid { get; set; }
        public int ModuleAttributeId { get; set; }
        public int UserGroupId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }
        /// <summary>
        /// Stores a new Guid on first read while ModuleAttributePermissionGuid is empty. SetGuid
        /// can overwrite it afterwards.
        /// </summary>
        public Guid Guid
        {
            get { return (ModuleAttributePermissionGuid != Guid.Empty) ? ModuleAttributePermissionGuid : (ModuleAttributePermissionGuid = Guid.NewGuid()); }
        }
        public void SetGuid(Guid guid)
        {
            ModuleAttributePermissionGuid = guid;
        }
        public Guid SyntheticKey { get; set; }
        public int Id => ModuleAttributePermissionId;
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj) => Compare.IsEqual(this, obj);

        public override int GetHashCode()
        {
            const int hash = 0, prime = 9967;

            unchecked
            {
                // Example: ModuleAttributeId 1 and UserGroupId 1 give 1*9967 ^ 1 = 9966, which is
                // then multiplied by 9967 and XORed with SyntheticKey's hash. The first id is
                // multiplied one more time than the second, so swapping the two ids generally
                // changes the result.
                return (((hash*prime) ^ ModuleAttributeId.GetHashCode())*prime ^ UserGroupId.GetHashCode())*prime ^ SyntheticKey.GetHashCode();
            }
        }

        public class ModuleAttributePermissionAnnotations
        {
            public int ModuleAttributeId { get; set; }

            public int ModuleAttributePermissionId { get; set; }

            public int UserGroupId { get; set; }
        }
    }
}
