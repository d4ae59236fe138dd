/*
 * Wraps one date and time module attribute value as IContent, converting untyped input into a
 * DateTimeOffset and copying to and from the matching entity.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentDateTimeOffsetDTO : IContent
    {
        public int ModuleAttributeContentDateTimeOffsetId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public DateTimeOffset Value { get; set; }

        public int Id
        {
            get { return ModuleAttributeContentDateTimeOffsetId; }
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
            // SpecifyKind only relabels the converted time as UTC without shifting it, and the
            // implicit conversion to DateTimeOffset then gives offset zero, so a converted clock
            // time of 09:30 is stored as 09:30 +00:00. Null becomes DateTime.MinValue through
            // Convert.ToDateTime.
            set { Value = (DateTime.SpecifyKind(Convert.ToDateTime(value), DateTimeKind.Utc)); }
        }
        public Boolean ValueEquals(Object entity)
        {
            // DateTimeOffset equality compares instants, so 10:00 +01:00 equals 09:00 +00:00; a
            // null or differently typed argument throws on the cast.
            var dateOffset = (DateTimeOffset)entity;
            return (Value == dateOffset);
        }
        public ModuleAttributeContentDateTimeOffsetDTO()
        { }

        public ModuleAttributeContentDateTimeOffsetDTO(ModuleAttributeContentDateTimeOffset entity)
        {
            ModuleAttributeContentDateTimeOffsetId = entity.ModuleAttributeContentDateTimeOffsetId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentDateTimeOffset ToEntity()
        {
            return new ModuleAttributeContentDateTimeOffset
            {
                ModuleAttributeContentDateTimeOffsetId = ModuleAttributeContentDateTimeOffsetId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
