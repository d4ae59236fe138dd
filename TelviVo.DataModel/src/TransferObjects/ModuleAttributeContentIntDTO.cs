/*
 * Wraps one integer module attribute value as IContent, converting untyped input with
 * Convert.ToInt32 and copying to and from the matching entity.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentIntDTO : IContent
    {
        
        public int ModuleAttributeContentIntId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public int Value { get; set; }

        public int Id
        {
            get { return ModuleAttributeContentIntId; }
        }
        public int ContentId
        {
            get
            {
                return ModuleAttributeContentId;
            }
            set
            {
                ModuleAttributeContentId = value;
            }
        }
        public Object value
        {
            get { return Value; }
            // Convert.ToInt32 maps null to 0 and rounds fractional numbers to the nearest even
            // integer on a tie, so 2.5 gives 2 and 3.5 gives 4. It throws OverflowException beyond
            // the int range.
            set { Value = Convert.ToInt32(value); }
        }
        public Boolean ValueEquals(Object entity)
        {
            // Unboxing requires a boxed int: a long or short holding the same number throws
            // InvalidCastException.
            var i = (int)entity;
            return (Value == i);
        }
        public ModuleAttributeContentIntDTO()
        { }

        public ModuleAttributeContentIntDTO(ModuleAttributeContentInt entity)
        {
            ModuleAttributeContentIntId = entity.ModuleAttributeContentIntId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentInt ToEntity()
        {
            return new ModuleAttributeContentInt
            {
                ModuleAttributeContentIntId = ModuleAttributeContentIntId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
