/*
 * Lookup entity naming an aggregate function that display fields reference. It carries audit
 * fields and a Guid created on first read, and its hash covers only Name and SyntheticKey. The
 * constructor starts DisplayFields as an empty HashSet so the collection begins non-null.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class AggregateFunction : IEntity, IMetaGuid
    {
        public AggregateFunction()
        {
            DisplayFields = new HashSet<DisplayField>();
        }
    
        public int AggregateFunctionId { get; set; }
        public System.Guid AggregateFuntionGuid { get; set; }
        public string Name { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual ICollection<DisplayField> DisplayFields { get; set; }

        #region IMetaGuid Members

        public System.Guid Guid
        {
            get
            {
                // The first read of Guid while AggregateFuntionGuid is empty stores a new Guid, so
                // the value stays stable on later reads.
                if (AggregateFuntionGuid == Guid.Empty)
                {
                    return AggregateFuntionGuid = Guid.NewGuid();
                }
                return AggregateFuntionGuid;
            }
        }

        public void SetGuid(Guid guid) { AggregateFuntionGuid = guid; }

        public System.Guid SyntheticKey { get; set; }

        #endregion

        #region IEntity Members

        public int Id
        {
            get { return AggregateFunctionId; }
        }

        /// <summary>
        /// This property will get or set the HasChildChanged property for change tracking.
        /// </summary>
        public bool HasChildChanged { get; set; }

        #endregion

        #region OverRides

        public override bool Equals(object obj) { return Compare.IsEqual(this, obj); }

        /// <summary>
        /// Two functions with the same Name and SyntheticKey hash alike whatever their ids. A null
        /// Name contributes 0, so the first step yields 0 and the result is just SyntheticKey's
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
          unchecked
          {
            var hash = 0;
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ (Name?.GetHashCode() ?? 0);
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ SyntheticKey.GetHashCode();
            return hash;
          }
        }

        #endregion

        public class AggregateFunctionAnnotations
        {
        }
    }
}
