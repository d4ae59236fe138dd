/*
 * Holds the header, title and image settings for a login page tied to a Domain, with audit fields
 * and a ThemedLoginGuid. The Guid getter creates and stores that identifier when it is empty, and
 * SetGuid overwrites it. Equals uses Compare.IsEqual, and GetHashCode combines Domain, the six
 * display strings and SyntheticKey. There are no navigation properties.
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
    public class ThemedLogin: IEntity, IMetaGuid
    {
        public Guid Guid
        {
            get { return (ThemedLoginGuid != Guid.Empty) ? ThemedLoginGuid : (ThemedLoginGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            this.ThemedLoginGuid = guid;
        }

        public System.Guid SyntheticKey { get; set; }

        public int Id { get { return this.ThemedLoginId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        /// <summary>
                /// Note that ignores
                ///  ThemedLoginGuid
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
            
                // Domain has no null guard, so it must be set before GetHashCode runs; a null
                // Domain throws NullReferenceException. The other strings contribute 0 when null.
                hash = (hash * 9967) ^ this.Domain.GetHashCode();
            
                hash = (hash * 9967) ^ (this.Header1 == null ? 0 : this.Header1.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Header2 == null ? 0 : this.Header2.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Header3 == null ? 0 : this.Header3.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Title == null ? 0 : this.Title.GetHashCode());
            
                hash = (hash * 9967) ^ (this.BackgroundUrl == null ? 0 : this.BackgroundUrl.GetHashCode());
            
                hash = (hash * 9967) ^ (this.LoginImage == null ? 0 : this.LoginImage.GetHashCode());
            
                // ThemedLoginId, ThemedLoginGuid and the audit fields are not hashed, so two rows
                // with identical content and SyntheticKey hash alike.
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                return hash;
            }
        }
        
        #endregion

        #region Model Properties
        
        public int ThemedLoginId { get; set; }
    
        public string Domain { get; set; }
    
        public string Header1 { get; set; }
    
        public string Header2 { get; set; }
    
        public string Header3 { get; set; }
    
        public string Title { get; set; }
    
        public string BackgroundUrl { get; set; }
    
        public string LoginImage { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public System.Guid ThemedLoginGuid { get; set; }

        #endregion


        public class ThemedLoginAnnotations
        { }
        
    }

}
