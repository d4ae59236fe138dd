/*
 * Join row linking one action to one module attribute by id, with audit timestamps, user ids and
 * navigation properties to both ends.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class ActionModuleAttribute
    {
        public int ActionModuleAttributeId { get; set; }
        public int ActionId { get; set; }
        public int ModuleAttributeId { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual Action Action { get; set; }
        public virtual ModuleAttribute ModuleAttribute { get; set; }
    }
}
