/*
 * Models a named list of values with a type, an optional master list, soft-delete and badge flags.
 * It links to attributes, module lists, questions, tabs, depth labels, list values and other
 * ValueList rows. Guid creates and stores ValueListGuid on first read when it is empty, and
 * SetGuid replaces it. Equals goes to Compare.IsEqual, and GetHashCode mixes type, master id,
 * name, description and SyntheticKey. The constructor starts all seven collections empty and
 * leaves the single ValueList2 reference null.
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
    public class ValueList: IEntity, IMetaGuid
    {
        public Guid Guid
        {
            // Reading Guid while ValueListGuid equals Guid.Empty stores the generated value, so
            // every later read returns it.
            get { return (ValueListGuid != Guid.Empty) ? ValueListGuid : (ValueListGuid = Guid.NewGuid()); }
        }

        public void SetGuid(Guid guid)
        {
            this.ValueListGuid = guid;
        }

        public System.Guid SyntheticKey { get; set; }

        public int Id { get { return this.ValueListId; } }
      
        public bool HasChildChanged { get; set; }

        #region Comparer
        
        /// <summary>
                /// Note that ignores
                ///  ValueListGuid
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
            

                hash = (hash * 9967) ^ this.ValueListTypeId.GetHashCode();
            

                // A list with no master adds 0 here, the same as a MasterValueListId of 0.
                hash = (hash * 9967) ^ this.MasterValueListId.GetHashCode();
            
                hash = (hash * 9967) ^ (this.Name == null ? 0 : this.Name.GetHashCode());
            
                hash = (hash * 9967) ^ (this.Description == null ? 0 : this.Description.GetHashCode());
            
                // IsDeleted, BadgesEnabled, ParentValueListId, ValueListId, ValueListGuid and the
                // audit fields are excluded, so soft-deleting a list or toggling badges keeps its
                // hash stable.
                hash = (hash * 9967) ^ this.SyntheticKey.GetHashCode();
            
                return hash;
            }
        }
        
        #endregion
        
        #region Factory
        public ValueList()
        {
            this.ModuleAttributes = new HashSet<ModuleAttribute>();
            this.ModuleValueLists = new HashSet<ModuleValueList>();
            this.Questions = new HashSet<Question>();
            this.Tabs = new HashSet<Tab>();
            // ValueList1 holds ValueList items and ValueList2 is a single ValueList. Nothing in
            // this class ties either one to MasterValueListId or ParentValueListId.
            this.ValueList1 = new HashSet<ValueList>();
            this.ValueListDepthLabels = new HashSet<ValueListDepthLabel>();
            this.ValueListValues = new HashSet<ValueListValue>();
        }
        #endregion

        #region Model Properties
        
        public int ValueListId { get; set; }
    
        public System.Guid ValueListGuid { get; set; }
    
        public int ValueListTypeId { get; set; }
    
        public Nullable<int> MasterValueListId { get; set; }
    
        public string Name { get; set; }
    
        public string Description { get; set; }
    
        public bool IsDeleted { get; set; }
    
        public bool BadgesEnabled { get; set; }
    
        public System.DateTimeOffset Created { get; set; }
    
        public System.DateTimeOffset Modified { get; set; }
    
        public int CreatedByUserId { get; set; }
    
        public int LastModifiedByUserId { get; set; }
    
        public Nullable<int> ParentValueListId { get; set; }

        #endregion
        

        #region Navigation Properties

        public virtual ICollection<ModuleAttribute> ModuleAttributes { get; set; }

        public virtual ICollection<ModuleValueList> ModuleValueLists { get; set; }

        public virtual ICollection<Question> Questions { get; set; }

        public virtual ICollection<Tab> Tabs { get; set; }

        public virtual ICollection<ValueList> ValueList1 { get; set; }

        public virtual ValueList ValueList2 { get; set; }

        public virtual ICollection<ValueListDepthLabel> ValueListDepthLabels { get; set; }

        public virtual ICollection<ValueListValue> ValueListValues { get; set; }

        #endregion


        public class ValueListAnnotations
        { }
        
    }

}
