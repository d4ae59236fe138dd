/*
 * Links one UserGroup to another through UserUserGroupId and GroupUserGroupId, with an IsPrimary
 * flag and audit fields. Equality goes to Compare.IsEqual, and the hash uses only the two link
 * ids. Four navigation properties reference UserGroup: the two ends plus CreatedByUser and
 * LastModifiedBy.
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
    public class UserGroupBinding: IEntity
    {
        public int Id { get { return this.UserGroupBindingId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }

        public override int GetHashCode()
        {
            unchecked // allow overflow
            {
                int hash = 0;
            

                hash = (hash * 9967) ^ this.UserUserGroupId.GetHashCode();
            

                // Order matters. Ids 2 and 3 give 2 × 9967 = 19934 XOR 3 = 19933, while ids 3 and
                // 2 give 3 × 9967 = 29901 XOR 2 = 29903, so swapping the two ends changes the
                // hash.
                hash = (hash * 9967) ^ this.GroupUserGroupId.GetHashCode();
            
                // IsPrimary and UserGroupBindingId do not enter the hash.
                return hash;
            }
        }
        
        #endregion
        

        #region Model Properties
        
        public int UserGroupBindingId { get; set; }
    
        public int UserUserGroupId { get; set; }
    
        public int GroupUserGroupId { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public bool IsPrimary { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual UserGroup CreatedByUser { get; set; }

        public virtual UserGroup GroupUserGroup { get; set; }

        public virtual UserGroup LastModifiedBy { get; set; }

        public virtual UserGroup UserUserGroup { get; set; }

        #endregion


        public class UserGropuBindingAnnotations
        { }
        
    }

}
