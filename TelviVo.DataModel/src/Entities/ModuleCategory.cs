/*
 * Defines a named category that belongs to one module through ModuleId and Module, and also holds
 * a separate Modules collection that the constructor starts empty. It has delete and active flags,
 * created and modified fields, a Guid created on first read, and a SyntheticKey. Its hash folds
 * ModuleId, Name, Description, IsDeleted, IsActive and SyntheticKey with prime 9967.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class ModuleCategory: IEntity, IMetaGuid
    {
        #region Constructor

        /// <summary>
        /// Only the Modules collection is created here. The single Module navigation stays null
        /// until assigned.
        /// </summary>
        public ModuleCategory()
        {
            Modules = new HashSet<Module>();
        }

        #endregion

        public int ModuleCategoryId { get; set; }
        public int ModuleId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModuleCategoryGuid { get; set; }
        public virtual ICollection<Module> Modules { get; set; }
        public virtual Module Module { get; set; }
        /// <summary>
        /// Returns ModuleCategoryGuid, or stores and returns a new Guid when it is still empty.
        /// </summary>
        public Guid Guid
        {
            get { return (ModuleCategoryGuid != Guid.Empty) ? ModuleCategoryGuid : (ModuleCategoryGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            ModuleCategoryGuid = guid;
        }

        public Guid SyntheticKey { get; set; }
        public int Id => ModuleCategoryId;
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj) => Compare.IsEqual(this, obj);

        public override int GetHashCode()
        {
            const int hash = 0, prime = 9967;

            unchecked
            {
                // Example: ModuleId 3 with a null Name gives 3*9967 ^ 0 = 29901. Description,
                // IsDeleted, IsActive (1 or 0) and SyntheticKey are then folded in the same way.
                return ((((((hash*prime) ^ ModuleId.GetHashCode())*prime ^ (Name == null ? 0 : Name.GetHashCode()))*prime ^
                        (Description == null ? 0 : Description.GetHashCode()))*prime ^ IsDeleted.GetHashCode())*prime ^ IsActive.GetHashCode())*prime ^ SyntheticKey.GetHashCode();
            }
        }

        /// <summary>
        /// Lists five of the outer class's property names and types.
        /// </summary>
        public class ModuleCategoryAnnotations
        {
            public bool IsActive { get; set; }

            public bool IsDeleted { get; set; }

            public int ModuleCategoryId { get; set; }

            public int ModuleId { get; set; }

            public string Name { get; set; }
        }
    }
}
