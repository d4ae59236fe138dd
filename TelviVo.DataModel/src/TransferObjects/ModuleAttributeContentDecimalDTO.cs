/*
 * Wraps one decimal module attribute value as IContent, converting untyped input through
 * Convert.ToDecimal and copying to and from the matching entity.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentDecimalDTO : IContent
    {
        public int ModuleAttributeContentDecimalId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public decimal Value { get; set; }

        public int Id
        {
            get { return ModuleAttributeContentDecimalId; }
        }
        public int ContentId
        {
            get
            {
                return ModuleAttributeContentId;
            }
            set
            {
                // ContentId and ModuleAttributeContentId are one stored value under two names.
                ModuleAttributeContentId = value;
            }
        }
        public Object value
        {
            get { return Value; }
            // Convert.ToDecimal maps null to 0, parses numeric strings with the current culture,
            // and converts doubles, so a double 2.5 becomes 2.5m.
            set { Value = Convert.ToDecimal(value); }
        }
        public Boolean ValueEquals(Object entity)
        {
            // Unboxing must match exactly: a boxed double or int throws InvalidCastException even
            // when numerically equal, unlike the setter, which converts.
            var dbl = (decimal)entity;
            return (Value == dbl);
        }
        public ModuleAttributeContentDecimalDTO()
        { }

        public ModuleAttributeContentDecimalDTO(ModuleAttributeContentDecimal entity)
        {
            ModuleAttributeContentDecimalId = entity.ModuleAttributeContentDecimalId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentDecimal ToEntity()
        {
            return new ModuleAttributeContentDecimal
            {
                ModuleAttributeContentDecimalId = ModuleAttributeContentDecimalId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
