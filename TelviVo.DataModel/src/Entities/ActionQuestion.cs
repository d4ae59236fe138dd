/*
 * Join entity linking an action to a question, with audit fields and its own Guid. The Guid is
 * created on first read. The hash covers the two link ids and SyntheticKey and leaves out the
 * row's own id.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class ActionQuestion : IEntity, IMetaGuid
    {
        public int ActionQuestionId { get; set; }
        public int ActionId { get; set; }
        public int QuestionId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public System.Guid ActionQuestionGuid { get; set; }

        public virtual Question Question { get; set; }
        public virtual Action Action { get; set; }

        #region IMetaGuid Members

        public System.Guid Guid
        {
            get
            {
                // An empty ActionQuestionGuid is replaced by a new Guid on first read and kept, so
                // repeated reads agree until SetGuid replaces it.
                if (ActionQuestionGuid == Guid.Empty)
                {
                    return ActionQuestionGuid = Guid.NewGuid();
                }
                return ActionQuestionGuid;
            }
        }

        public void SetGuid(Guid guid) { ActionQuestionGuid = guid; }

        public System.Guid SyntheticKey { get; set; }

        #endregion

        #region IEntity Members

        public int Id
        {
            get { return ActionQuestionId; }
        }

        /// <summary>
        /// This property will get or set the HasChildChanged property for change tracking.
        /// </summary>
        public bool HasChildChanged { get; set; }

        #endregion

        #region OverRides

        public override bool Equals(object obj) { return Compare.IsEqual(this, obj); }

        /// <summary>
        /// Only the two linked ids and SyntheticKey feed the hash. For ActionId 1 and QuestionId 2
        /// the first step gives 1, and the second gives 1*9967 ^ 2 = 9965, before SyntheticKey is
        /// folded in.
        /// </summary>
        public override int GetHashCode()
        {
          unchecked
          {
            var hash = 0;
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ ActionId.GetHashCode();
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ QuestionId.GetHashCode();
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ SyntheticKey.GetHashCode();
            return hash;
          }
        }

        #endregion

        public class ActionQuestionAnnotations
        {
        }
    }
}
