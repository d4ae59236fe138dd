/*
 * Defines the stored action entity. An action can point to a business rule and a survey, and it
 * owns collections of rule links, questions, module attributes and panels. The constructor starts
 * each collection as an empty HashSet, so the navigation lists begin non-null. The Guid is created
 * on first read. Equals and GetHashCode together form the entity's comparison contract.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.Entities
{
    public class Action : IEntity, IMetaGuid
    {
        public Action()
        {
            RuleActions = new HashSet<RuleAction>();
            ActionQuestions = new HashSet<ActionQuestion>();
            ActionModuleAttributes = new HashSet<ActionModuleAttribute>();
            PanelActions = new HashSet<PanelAction>();
        }
    
        public int ActionId { get; set; }
        public System.Guid ActionGuid { get; set; }
        public int ActionTypeId { get; set; }
        public Nullable<int> BusinessRuleId { get; set; }
        public Nullable<int> SurveyId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual ICollection<RuleAction> RuleActions { get; set; }
        public virtual Survey Survey { get; set; }
        public virtual ICollection<ActionQuestion> ActionQuestions { get; set; }
        public virtual ICollection<ActionModuleAttribute> ActionModuleAttributes { get;set; }
        public virtual ICollection<PanelAction> PanelActions { get; set; }

        public virtual BusinessRule BusinessRule { get; set; }

        #region IMetaGuid Members

        public System.Guid Guid
        {
            get
            {
                // Reading Guid while ActionGuid is still empty assigns a new Guid and keeps it, so
                // every later read returns the same value until SetGuid overwrites it.
                if (ActionGuid == Guid.Empty)
                {
                    return ActionGuid = Guid.NewGuid();
                }
                return ActionGuid;
            }
        }

        public void SetGuid(Guid guid) { ActionGuid = guid; }

        /// <summary>
        /// SyntheticKey feeds the hash below, so two actions with the same fields but different
        /// SyntheticKey values hash apart.
        /// </summary>
        public System.Guid SyntheticKey { get; set; }

        #endregion

        #region IEntity Members

        public int Id
        {
            get { return ActionId; }
        }

        /// <summary>
        /// This property will get or set the HasChildChanged property for change tracking.
        /// </summary>
        public bool HasChildChanged { get; set; }

        #endregion

        #region OverRides

        /// <summary>
        /// Objects that Compare.IsEqual treats as equal must give the same hash, so changing which
        /// fields it compares means revisiting GetHashCode.
        /// </summary>
        public override bool Equals(object obj) { return Compare.IsEqual(this, obj); }

        /// <summary>
        /// Folds the type, survey id, name, description, active flag and SyntheticKey into one
        /// value. ActionId, ActionGuid, BusinessRuleId and the audit fields are left out. Changing
        /// a folded field while the action sits in a HashSet or serves as a dictionary key leaves
        /// it in its old bucket.
        /// </summary>
        public override int GetHashCode()
        {
          unchecked
          {
            var hash = 0;
            // Each step multiplies the running hash by 9967 and XORs in the next field, and
            // unchecked lets the product wrap instead of throwing. With ActionTypeId 3 the first
            // step gives 0*9967 ^ 3 = 3, and a null SurveyId then gives 3*9967 ^ 0 = 29901.
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ ActionTypeId.GetHashCode();
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ SurveyId.GetHashCode();
            // A null Name or Description contributes 0 instead of throwing.
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ (Name?.GetHashCode() ?? 0);
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ (Description?.GetHashCode() ?? 0);
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ IsActive.GetHashCode();
            hash = (hash * (int)Enum.HashPrime.HashMultiplier.Multiplier) ^ SyntheticKey.GetHashCode();
            return hash;
          }
        }

        #endregion

        public class ActionAnnotations
        {
            public int ActionId { get; set; }
            public int ActionTypeId { get; set; }
            public string Name { get; set; }
        }
    }
}
