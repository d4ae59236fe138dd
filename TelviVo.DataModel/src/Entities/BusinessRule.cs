/*
 * Describes a named rule bound to one filter and optionally a module, with active and deleted
 * flags and a set of actions. It declares no Id, lazy Guid or equality members, only data and
 * navigations.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class BusinessRule
    {
        /// <summary>
        /// Actions starts empty, so a rule built in code can receive actions before any are loaded.
        /// </summary>
        public BusinessRule()
        {
            this.Actions = new HashSet<Action>();
        }
    
        public int BusinessRuleId { get; set; }
        public System.Guid BusinessRuleGuid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Nullable<int> ModuleId { get; set; }
        public int FilterId { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual System.Collections.Generic.ICollection<Action> Actions { get; set; }
        public virtual Filter Filter { get; set; }
        public virtual Module Module { get; set; }
    }
}
