/*
 * Represents one condition inside a filter, with its condition type, operator and value type, and
 * six child collections. Like the other IMetaGuid entities, it keeps a stored Guid that is filled
 * in lazily on first read, an int Id and a SyntheticKey. Equality is delegated to Compare.IsEqual,
 * and the hash uses only FilterId, ConditionTypeId and SyntheticKey.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class Condition : IEntity, IMetaGuid
    {
        /// <summary>
        /// All six collections start empty, so values and links can be added to a new condition
        /// straight away; assigning null through a setter undoes that.
        /// </summary>
        public Condition()
        {
            this.RelatedModuleContentConditions = new HashSet<RelatedModuleContentCondition>();
            this.GenericFilterConditions = new HashSet<GenericFilterCondition>();
            this.ModuleAttributeConditions = new HashSet<ModuleAttributeCondition>();
            this.QuestionConditions = new HashSet<QuestionCondition>();
            this.ConditionValues = new HashSet<ConditionValue>();
            this.ConditionValueDateIntervals = new HashSet<ConditionValueDateInterval>();
        }
    
        public int ConditionId { get; set; }
        public System.Guid ConditionGuid { get; set; }
        public int FilterId { get; set; }
        public int ConditionTypeId { get; set; }
        public int OperatorId { get; set; }
        public int ConditionValueTypeId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual System.Collections.Generic.ICollection<RelatedModuleContentCondition> RelatedModuleContentConditions { get; set; }
        public virtual Filter Filter { get; set; }
        public virtual System.Collections.Generic.ICollection<GenericFilterCondition> GenericFilterConditions { get; set; }
        public virtual System.Collections.Generic.ICollection<ModuleAttributeCondition> ModuleAttributeConditions { get; set; }
        public virtual System.Collections.Generic.ICollection<QuestionCondition> QuestionConditions { get; set; }
        public virtual System.Collections.Generic.ICollection<ConditionValue> ConditionValues { get; set; }
        public virtual System.Collections.Generic.ICollection<ConditionValueDateInterval> ConditionValueDateIntervals { get; set; }

        public Guid Guid
        {
            get 
            { 
                // The first read with ConditionGuid unset stores a new Guid, and the value stays
                // stable after that. Code that needs to know whether a Guid was ever assigned must
                // check ConditionGuid directly, because reading Guid fills it in first.
                return ConditionGuid == Guid.Empty 
                    ? ConditionGuid = Guid.NewGuid()
                    : ConditionGuid;
            }
        }
        public void SetGuid(Guid guid)
        {
            // Overwrites ConditionGuid even if a value was already generated lazily, so call it
            // before anything reads Guid when an imported id must be kept.
            this.ConditionGuid = guid;
        }
        public Guid SyntheticKey { get; set; }
        public int Id
        {
            get { return ConditionId; }
        }
        public bool HasChildChanged { get; set; }

        public partial class ConditionAnnotations
        {
            public int ConditionId { get; set; }
            public int FilterId { get; set; }
            public int ConditionTypeId { get; set; }
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // OperatorId, ConditionValueTypeId and the children are not hashed, so conditions that
            // differ only in operator hash alike and are told apart by Compare.IsEqual. Example:
            // FilterId 1 and ConditionTypeId 2 give (0 ^ 1) * 9967 = 9967, then (9967 ^ 2) * 9967
            // = 99321155, which is then XORed with SyntheticKey's hash.
            return
                (((unchecked(0 * 9967)
                                ^ FilterId.GetHashCode()) * 9967
                                ^ ConditionTypeId.GetHashCode()) * 9967
                                ^ SyntheticKey.GetHashCode());
        }
    }
}
