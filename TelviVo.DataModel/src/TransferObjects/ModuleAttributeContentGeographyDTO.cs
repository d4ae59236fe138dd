/*
 * Wraps one geography module attribute value as IContent. Unlike the other typed DTOs, its setter
 * only casts, so no conversion or parsing happens.
 */
using System;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.MobileEntities;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentGeographyDTO : IContent
    {
        public int ModuleAttributeContentGeographyId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public DbGeography Value { get; set; }

        public int Id
        {
            get { return ModuleAttributeContentGeographyId; }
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
            // Direct cast with no parsing: an object of any other type, such as a string holding a
            // point's text form, throws InvalidCastException.
            set { Value = (DbGeography)value; }
        }

        public Boolean ValueEquals(Object entity)
        {
            // Uses the == operator on two DbGeography values, so the result depends on how that
            // type defines equality; the cast throws on any other argument type.
            var geo = (DbGeography)entity;
            return (Value == geo);
        }

        public ModuleAttributeContentGeographyDTO()
        { }

        /// <summary>
        /// Copies the entity's Value as is; no clone is made here.
        /// </summary>
        public ModuleAttributeContentGeographyDTO(ModuleAttributeContentGeography entity)
        {
            ModuleAttributeContentGeographyId = entity.ModuleAttributeContentGeographyId;
            ModuleAttributeContentId = entity.ModuleAttributeContentId;
            Value = entity.Value;
        }

        public ModuleAttributeContentGeography ToEntity()
        {
            return new ModuleAttributeContentGeography
            {
                ModuleAttributeContentGeographyId = ModuleAttributeContentGeographyId,
                ModuleAttributeContentId = ModuleAttributeContentId,
                Value = Value
            };
        }
    }
}
