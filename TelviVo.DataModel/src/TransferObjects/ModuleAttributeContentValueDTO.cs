/*
 * Wraps one module attribute value stored as an int as IContent. Its conversion and comparison
 * rules match the integer content DTO; only the id and the entity it maps differ.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentValueDTO : IContent
    {
        public int ModuleAttributeContentValueId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public int Value { get; set; }

        public int Id
        {
            get { return ModuleAttributeContentValueId; }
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
            // Convert.ToInt32 turns null into 0, the string "7" into 7, and a double 7.5 into 8 by
            // rounding half to even.
            set { Value = Convert.ToInt32(value); }
        }
        public Boolean ValueEquals(Object entity)
        {
            // The argument must be a boxed int; any other type, or null, throws on the unboxing
            // cast.
            var i = (int)entity;
            return (Value == i);
        }
        public ModuleAttributeContentValueDTO()
        { }

        public ModuleAttributeContentValueDTO(ModuleAttributeContentValue entity)
        {
            ModuleAttributeContentValueId = entity.ModuleAttributeContentValueId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentValue ToEntity()
        {
            return new ModuleAttributeContentValue
            {
                ModuleAttributeContentValueId = ModuleAttributeContentValueId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
