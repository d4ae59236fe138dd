/*
 * Stores a Guid token for a UserGroup, with audit fields and three UserGroup navigation
 * properties. It overrides GetHashCode, mixing UserGroupId and Token, but not Equals, so equality
 * stays the reference comparison inherited from object. There is no Guid property, SyntheticKey or
 * constructor.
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
    public class UserToken: IEntity
    {
        public int Id { get { return this.UserTokenId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        public override int GetHashCode()
        {
            unchecked // allow overflow
            {
                int hash = 0;
            

                hash = (hash * 9967) ^ this.UserGroupId.GetHashCode();
            
                // Token is a Guid value type, so it needs no null guard.
                hash = (hash * 9967) ^ this.Token.GetHashCode();
            
                return hash;
            }
        }
        
        #endregion

        #region Model Properties
        
        public int UserTokenId { get; set; }
    
        public int UserGroupId { get; set; }
    
        public System.Guid Token { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual UserGroup UserGroup { get; set; }

        public virtual UserGroup UserGroup1 { get; set; }

        public virtual UserGroup UserGroup2 { get; set; }

        #endregion


        public class UserTokenAnnotations
        { }
        
    }

}
