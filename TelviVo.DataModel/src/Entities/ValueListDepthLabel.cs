/*
 * Attaches a text label to one depth of a ValueList, with soft-delete and audit fields and a link
 * to that list. Equality goes to Compare.IsEqual, and the hash mixes ValueListId, Depth, Label and
 * SyntheticKey. It has no Guid property, and SyntheticKey is a plain settable Guid.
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
    public class ValueListDepthLabel: IEntity
    {
        public int Id { get { return this.ValueListDepthLabelId; } }
      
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
            

                hash = (hash * 9967) ^ this.ValueListId.GetHashCode();
            

                // Depth is nullable, so a label with no depth hashes like depth 0.
                hash = (hash * 9967) ^ this.Depth.GetHashCode();
            
                hash = (hash * 9967) ^ (this.Label == null ? 0 : this.Label.GetHashCode());
            
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                // IsDeleted and ValueListDepthLabelId are not hashed, so soft-deleting a label or
                // assigning its id keeps the hash.
                return hash;
            }
        }
        
        #endregion
        
        public System.Guid SyntheticKey { get; set; }

        #region Model Properties
        
        public int ValueListDepthLabelId { get; set; }
    
        public int ValueListId { get; set; }
    
        public Nullable<int> Depth { get; set; }
    
        public string Label { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public bool IsDeleted { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual ValueList ValueList { get; set; }

        #endregion


        public class ValueListDepthLabelAnnotations
        {
            public int ValueListId { get; set; }
            /// <summary>
            /// The parameterless constructor is declared explicitly and does nothing.
            /// </summary>
            public ValueListDepthLabelAnnotations()
            {
            }
        }
        
    }

}
