/*
 * Represents a user or group record with an IsGroup flag, login, email, password and salt bytes,
 * status flags and origin references. Guid generates and stores UserGroupGuid on first read when
 * it is empty, and SetGuid replaces it. Equality goes to Compare.IsEqual, and GetHashCode folds
 * thirteen model fields plus SyntheticKey. The constructor fills all ten collection navigation
 * properties with empty HashSets. These cover bindings, feature permissions, audits, password
 * history and tokens.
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
    public class UserGroup: IEntity, IMetaGuid
    {
        public Guid Guid
        {
            // Reading Guid on a new record assigns UserGroupGuid as a side effect.
            get { return (UserGroupGuid != Guid.Empty) ? UserGroupGuid : (UserGroupGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            this.UserGroupGuid = guid;
        }

        public System.Guid SyntheticKey { get; set; }

        public int Id { get { return this.UserGroupId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        /// <summary>
                /// Note that ignores
                ///  UserGroupGuid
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
            
                // Name, Login and Email are null-guarded and add 0 when unset.
                hash = (hash * 9967) ^ (this.Name == null ? 0 : this.Name.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Login == null ? 0 : this.Login.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Email == null ? 0 : this.Email.GetHashCode());
            

                hash = (hash * 9967) ^ this.IsGroup.GetHashCode();
            

                // OwnerUserGroupId, OriginId and OriginUserId are nullable, so null and 0 make the
                // same contribution.
                hash = (hash * 9967) ^ this.OwnerUserGroupId.GetHashCode();
            

                hash = (hash * 9967) ^ this.OriginId.GetHashCode();
            

                hash = (hash * 9967) ^ this.IsActive.GetHashCode();
            
                // Password and Salt are byte arrays. An array's GetHashCode belongs to the
                // instance, not its contents, so two arrays holding the same bytes usually add
                // different values. Replacing either array with an equal copy changes the hash.
                hash = (hash * 9967) ^ (this.Password == null ? 0 : this.Password.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Salt == null ? 0 : this.Salt.GetHashCode());
            

                hash = (hash * 9967) ^ this.OriginUserId.GetHashCode();
            

                hash = (hash * 9967) ^ this.IsSystem.GetHashCode();
            

                hash = (hash * 9967) ^ this.IsDeleted.GetHashCode();
            

                // Reset is a nullable bool: null and false both add 0, and true adds 1.
                hash = (hash * 9967) ^ this.Reset.GetHashCode();
            
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                // UserGroupId, UserGroupGuid and the audit fields are left out of the hash.
                return hash;
            }
        }
        
        #endregion
        
        #region Factory
        public UserGroup()
        {
            // Users and Groups both hold UserGroupBinding items. FeaturePermissions and UserTokens
            // each come as three collections of the same type, so only the property names tell
            // them apart here.
            this.Users = new HashSet<UserGroupBinding>();
            this.Groups = new HashSet<UserGroupBinding>();
            this.FeaturePermissions = new HashSet<FeaturePermission>();
            this.FeaturePermissions1 = new HashSet<FeaturePermission>();
            this.FeaturePermissions2 = new HashSet<FeaturePermission>();
            this.Audits = new HashSet<Audit>();
            this.UserPasswordHistories = new HashSet<UserPasswordHistory>();
            this.UserTokens = new HashSet<UserToken>();
            this.UserTokens1 = new HashSet<UserToken>();
            this.UserTokens2 = new HashSet<UserToken>();
        }
        #endregion
        

        #region Model Properties
        
        public int UserGroupId { get; set; }
    
        public string Name { get; set; }
    
        public string Login { get; set; }
    
        public string Email { get; set; }
    
        public bool IsGroup { get; set; }
    
        public Nullable<int> OwnerUserGroupId { get; set; }
    
        public Nullable<int> OriginId { get; set; }
    
        public bool IsActive { get; set; }
    
        public byte[] Password { get; set; }
    
        public byte[] Salt { get; set; }
    
        public Nullable<int> OriginUserId { get; set; }
    
        public bool IsSystem { get; set; }
    
        public bool IsDeleted { get; set; }
    
        public Nullable<bool> Reset { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public System.Guid UserGroupGuid { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual ICollection<UserGroupBinding> Users { get; set; }

        public virtual ICollection<UserGroupBinding> Groups { get; set; }

        public virtual ICollection<FeaturePermission> FeaturePermissions { get; set; }

        public virtual ICollection<FeaturePermission> FeaturePermissions1 { get; set; }

        public virtual ICollection<FeaturePermission> FeaturePermissions2 { get; set; }

        public virtual ICollection<Audit> Audits { get; set; }

        public virtual ICollection<UserPasswordHistory> UserPasswordHistories { get; set; }

        public virtual ICollection<UserToken> UserTokens { get; set; }

        public virtual ICollection<UserToken> UserTokens1 { get; set; }

        public virtual ICollection<UserToken> UserTokens2 { get; set; }

        #endregion


        public class UserGroupAnnotations
        {
            /// <summary>
            /// OriginId is declared here as a plain int, while the entity's OriginId is nullable.
            /// </summary>
            public int UserGroupId { get; set; }
            public string Name { get; set; }
            public int OriginId { get; set; }
            public bool IsActive { get; set; }
            public bool IsSystem { get; set; }
        }
        
    }

}
