/*
 * Defines a named, typed mapping entry attached to one ModuleAttribute. It has an active flag,
 * created and modified fields, a Guid created on first read, and a SyntheticKey. Its hash covers
 * the attribute id, mapping type, name, description, active flag and SyntheticKey, and leaves out
 * its own id, Guid and audit fields.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeMapping: IEntity, IMetaGuid
    {
        public int ModuleAttributeMappingId { get; set; }
        public int ModuleAttributeId { get; set; }
        public int ModuleAttributeMappingTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModuleAttributeMappingGuid { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }

        /// <summary>
        /// Generates and stores a Guid on the first read while ModuleAttributeMappingGuid is empty,
        /// so later reads return the same value.
        /// </summary>
        public Guid Guid
        {
            get { return (ModuleAttributeMappingGuid != Guid.Empty) ? ModuleAttributeMappingGuid : (ModuleAttributeMappingGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            ModuleAttributeMappingGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
        public int Id => ModuleAttributeMappingId;
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj) => Compare.IsEqual(this, obj);

        public override int GetHashCode()
        {
            const int hash = 0, prime = 9967; 
            unchecked
            {
                // Folds six inputs with prime 9967 in the order listed. Example: ModuleAttributeId
                // 1 and type 2 give 1*9967 ^ 2 = 9965, before Name, Description, IsActive and
                // SyntheticKey follow. A null Name or Description contributes 0.
                return ((((((hash*prime) ^ ModuleAttributeId.GetHashCode())*prime ^ ModuleAttributeMappingTypeId.GetHashCode())*prime ^
                        (Name == null ? 0 : Name.GetHashCode()))*prime ^ (Description == null ? 0 : Description.GetHashCode()))*prime ^ IsActive.GetHashCode())*prime ^ SyntheticKey.GetHashCode();
            }
        }

        /// <summary>
        /// Carries only the outer class's two foreign-key properties.
        /// </summary>
        public class ModuleAttributeMappingAnnotations
        {

            public int ModuleAttributeId { get; set; }

            public int ModuleAttributeMappingTypeId { get; set; }

        }
    }
}
