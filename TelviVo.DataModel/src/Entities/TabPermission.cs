/*
 * Records one group's rights on one tab, with create, read, update, delete and moderator flags and
 * a link back to the Tab. Guid generates and stores TabPermissionGuid on first read when it is
 * empty, and SetGuid overwrites it. Equality is passed to Compare.IsEqual, while the hash uses
 * only TabId, UserGroupId and SyntheticKey.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TelviVo.DataModel;

namespace TelviVo.DataModel.Entities
{
    [ExcludeFromCodeCoverage]
    public class TabPermission: IEntity, IMetaGuid
    {
        public Guid Guid
        {
            get { return (TabPermissionGuid != Guid.Empty) ? TabPermissionGuid : (TabPermissionGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            this.TabPermissionGuid = guid;
        }

        public System.Guid SyntheticKey { get; set; }

        public int Id { get { return this.TabPermissionId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        /// <summary>
                /// Note that ignores
                ///  TabPermissionGuid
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
            

                // Worked example: with TabId 5 and UserGroupId 7, the first step gives 5. The next
                // gives 5 × 9967 = 49835 XOR 7 = 49836, before SyntheticKey is mixed in.
                hash = (hash * 9967) ^ this.TabId.GetHashCode();
            

                hash = (hash * 9967) ^ this.UserGroupId.GetHashCode();
            
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                // None of the permission flags affect the hash, so flipping Read or Moderator
                // leaves it unchanged. Different flag sets may share a hash, and Equals tells them
                // apart.
                return hash;
            }
        }
        
        #endregion

        #region Model Properties
        
        public int TabPermissionId { get; set; }
    
        public int TabId { get; set; }
    
        public int UserGroupId { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public System.Guid TabPermissionGuid { get; set; }
    
        public bool Create { get; set; }
    
        public bool Read { get; set; }
    
        public bool Update { get; set; }
    
        public bool Delete { get; set; }
    
        public bool Moderator { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual Tab Tab { get; set; }

        #endregion


        public class TabPermissionAnnotations
        { }
        
    }

}
