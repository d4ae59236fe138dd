/*
 * Holds a module's id, type, name, status type and active flag with audit stamps; it has no
 * constructor and no collections.
 */
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class SecondaryModuleDTO {

        public int ModuleId { get; set; }
        public int ModuleTypeId { get; set; }
        public string Name { get; set; }
        public int ModuleStatusTypeId { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

    }
}
