/*
 * Stores an expression attached to one module attribute, with a calculation type, an evaluation
 * order and an optional status, plus its CalculationModuleAttributes set. Beyond creating that set
 * empty in the constructor, it carries no behaviour.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class Calculation
    {
        public Calculation()
        {
            this.CalculationModuleAttributes = new HashSet<CalculationModuleAttribute>();
        }
    
        public int CalculationId { get; set; }
        public System.Guid CalculationGuid { get; set; }
        public int CalculationTypeId { get; set; }
        public int ModuleAttributeId { get; set; }
        public string Expression { get; set; }
        public int EvaluationOrder { get; set; }
        public Nullable<int> CalculationStatusTypeId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual ModuleAttribute ModuleAttribute { get; set; }
        public virtual System.Collections.Generic.ICollection<CalculationModuleAttribute> CalculationModuleAttributes { get; set; }
    }
}
