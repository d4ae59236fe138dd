/*
 * Holds one generic attribute value tagged with its property type, with nullable Int and
 * DateTimeOffset slots plus the usual created and modified audit fields.
 */
using System;
using TelviVo.DataModel.Enum;

namespace TelviVo.DataModel.TransferObjects
{
    public class GenericAttributeContentDTO
    {
        public GenericFilterConditionPropertyType GenericFilterConditionPropteryType { get; set; }

        public int? Int { get; set; }
        public DateTimeOffset? DateTimeOffset { get; set; }

        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
