/*
 * Models a tab within a module layout, with name, description, display order and soft-delete flag.
 * It links to its layout, permissions, panels, value list, a module attribute and other Tab
 * records. Guid creates TabGuid on first read when it is empty, and SetGuid replaces it. Equals
 * defers to Compare.IsEqual, and the constructor starts the three collections empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using TelviVo.DataModel;

namespace TelviVo.DataModel.Entities
{
    
    [ExcludeFromCodeCoverage]
    public class Tab: IEntity, IMetaGuid
    {
        public Guid Guid
        {
            // The first read on a tab whose TabGuid still equals Guid.Empty stores a newly
            // generated value, so later reads return the same one.
            get { return (TabGuid != Guid.Empty) ? TabGuid : (TabGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            this.TabGuid = guid;
        }

        public System.Guid SyntheticKey { get; set; }

        public int Id { get { return this.TabId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        /// <summary>
                /// Note that ignores
                ///  TabGuid
                /// </summary>
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            unchecked // allow overflow
            {
                int hash = 0;
            

                hash = (hash * 9967) ^ this.ModuleLayoutId.GetHashCode();
            
                // Name and Description each contribute 0 when null, so a tab with no text still
                // hashes.
                hash = (hash * 9967) ^ (this.Name == null ? 0 : this.Name.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Description == null ? 0 : this.Description.GetHashCode());
            

                hash = (hash * 9967) ^ this.DisplayOrder.GetHashCode();
            

                // IsDeleted is hashed, so soft-deleting a tab changes its hash; take it out of any
                // hash-based set before flipping the flag.
                hash = (hash * 9967) ^ this.IsDeleted.GetHashCode();
            
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                // TabId, TabGuid, ParentTabId, TabTypeId, GalralinModuleAttributeId, ValueListId
                // and the audit fields never enter the hash.
                return hash;
            }
        }
        
        #endregion
        
        #region Factory
        public Tab()
        {
            // Tab1 holds Tab items, while Tab2 is a single Tab. Only Tab1 is created here, so Tab2
            // starts null.
            this.Tab1 = new HashSet<Tab>();
            this.TabPermissions = new HashSet<TabPermission>();
            this.Panels = new HashSet<Panel>();
        }
        #endregion

        #region Model Properties
        
        public int TabId { get; set; }
    
        public System.Guid TabGuid { get; set; }
    
        public Nullable<int> ParentTabId { get; set; }
    
        public int ModuleLayoutId { get; set; }
    
        public Nullable<int> GalralinModuleAttributeId { get; set; }
    
        public int TabTypeId { get; set; }
    
        public string Name { get; set; }
    
        public string Description { get; set; }
    
        public int DisplayOrder { get; set; }
    
        public bool IsDeleted { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public Nullable<int> ValueListId { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual ModuleLayout ModuleLayout { get; set; }

        public virtual ICollection<Tab> Tab1 { get; set; }

        public virtual Tab Tab2 { get; set; }

        public virtual ICollection<TabPermission> TabPermissions { get; set; }

        public virtual ModuleAttribute ModuleAttribute { get; set; }

        public virtual ICollection<Panel> Panels { get; set; }

        public virtual ValueList ValueList { get; set; }

        #endregion


        public class TabAnnotations
        { }
        
    }

}
