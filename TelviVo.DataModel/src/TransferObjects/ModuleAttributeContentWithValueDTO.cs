/*
 * Flattens one module attribute content row with its data type id, deleted flag, audit fields and
 * one slot per value kind, so a single object can carry any kind of value.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModuleAttributeContentWithValueDTO
    {
        public int ModuleAttributeContentId { get; set; }
        public int ModuleContentId { get; set; }
        public int ModuleAttributeId { get; set; }
        public int DataTypeId { get; set; }
        public bool IsDeleted { get; set; }

        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        /// <summary>
        /// The bit, date, decimal and int slots are nullable, while the text, value and varchar
        /// slots are strings.
        /// </summary>
        public Boolean? BitValue { get; set; }
        public DateTimeOffset? DateTimeValue { get; set; }
        public Decimal? DecimalValue { get; set; }
        public int? IntValue { get; set; }
        public string TextValue { get; set; }
        public string ValueValue { get; set; }
        public string VarCharValue { get; set; }
    }
}
