/*
 * Stores one DateTimeOffset for a ModuleAttributeContent and exposes it boxed through value.
 * ContentId maps onto ModuleAttributeContentId.
 */
using System;
namespace TelviVo.DataModel.Entities
{
    public class  ModuleAttributeContentDateTimeOffset : IContent
    {
        public int ModuleAttributeContentDateTimeOffsetId { get; set; }
        public int ModuleAttributeContentId { get; set; }
        public DateTimeOffset Value { get; set; }

        public virtual ModuleAttributeContent ModuleAttributeContent { get; set; }

        public int Id => ModuleAttributeContentDateTimeOffsetId;
        public int ContentId {
            get { return ModuleAttributeContentId; }
            set { ModuleAttributeContentId = value;}
        }

        public object value  => Value;

        /// <summary>
        /// DateTimeOffset == compares UTC instants, so 10:00 +02:00 equals 08:00 +00:00. A null or
        /// differently typed argument throws when unboxed.
        /// </summary>
        public bool ValueEquals(object entity) => Value == (DateTimeOffset)entity;
    }
}
