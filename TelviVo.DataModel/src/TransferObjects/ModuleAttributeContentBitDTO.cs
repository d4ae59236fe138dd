/*
 * Wraps one boolean module attribute value as IContent, so callers can read and write it as an
 * untyped object alongside the other typed content DTOs. The value property converts incoming
 * objects with Convert.ToBoolean, and ToEntity copies the three stored fields back into a new
 * entity.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentBitDTO : IContent
    {
        public int ModuleAttributeContentBitId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public Boolean Value { get; set; }
        /// <summary>
        /// Read-only through IContent; it mirrors the row's own id.
        /// </summary>
        public int Id
        {
            get { return ModuleAttributeContentBitId; }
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
            // Convert.ToBoolean turns null into false and accepts strings such as "True", but a
            // string like "1" throws a FormatException.
            set { Value = Convert.ToBoolean(value); }
        }
        public Boolean ValueEquals(Object dto)
        {
            // Unboxing cast: a null or non-boolean argument throws instead of returning false.
            var bit = (Boolean)dto;
            return (Value == bit);
        }
        public ModuleAttributeContentBitDTO()
        { }

        public ModuleAttributeContentBitDTO(ModuleAttributeContentBit entity)
        {
            ModuleAttributeContentBitId = entity.ModuleAttributeContentBitId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentBit ToEntity()
        {
            return new ModuleAttributeContentBit
            {
                ModuleAttributeContentBitId = ModuleAttributeContentBitId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
