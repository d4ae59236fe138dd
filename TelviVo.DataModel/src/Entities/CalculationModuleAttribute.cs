/*
 * Join row pairing a CalculationId with a DependentModuleAttributeId. It has its own Guid and
 * audit columns and navigations to Calculation and ModuleAttribute, and no behaviour.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class CalculationModuleAttribute
    {
        public int CalculationModuleAttributeId { get; set; }
        public System.Guid CalculationModuleAttributeGuid { get; set; }
        public int CalculationId { get; set; }
        public int DependentModuleAttributeId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual Calculation Calculation { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }
    }
}
