/*
 * Defines the join entity that links one ModuleAttribute to one Condition by their ids, with
 * created and modified fields. It has a Guid created on first read and a hash built from
 * ModuleAttributeId, ConditionId and SyntheticKey.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public  class ModuleAttributeCondition: IEntity, IMetaGuid
    {
        public int ModuleAttributeConditionId { get; set; }
        public int ModuleAttributeId { get; set; }
        public int ConditionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public Guid ModuleAttributeConditionGuid { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }
        public virtual Condition Condition { get; set; }
        /// <summary>
        /// Stores and returns a new Guid on the first read while ModuleAttributeConditionGuid is
        /// empty. SetGuid replaces the stored value outright.
        /// </summary>
        public Guid Guid
        {
            get { return (ModuleAttributeConditionGuid != Guid.Empty) ? ModuleAttributeConditionGuid : (ModuleAttributeConditionGuid = Guid.NewGuid()); }
        }
        public void SetGuid(Guid guid)
        {
            ModuleAttributeConditionGuid = guid;
        }
        public Guid SyntheticKey { get; set; }
        public int Id => ModuleAttributeConditionId;
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj) => Compare.IsEqual(this, obj);

        public override int GetHashCode()
        {
            const int hash = 0, prime = 9967;

            unchecked
            {
                // Example with ModuleAttributeId 2 and ConditionId 3: 0*9967 ^ 2 = 2, then 2*9967
                // ^ 3 = 19934 ^ 3 = 19933. That result is multiplied by 9967 again and XORed with
                // SyntheticKey's hash. Because * binds tighter than ^, this matches the
                // step-by-step form used in ModuleAttribute.
                return (((hash*prime) ^ ModuleAttributeId.GetHashCode())*prime ^ ConditionId.GetHashCode())*prime ^ SyntheticKey.GetHashCode();
            }
        }

        public class ModuleAttributeConditionAnnotations
        {
            public int ModuleAttributeConditionId { get; set; }

            public int ModuleAttributeId { get; set; }

            public int ConditionId { get; set; }
        }
    }
}
