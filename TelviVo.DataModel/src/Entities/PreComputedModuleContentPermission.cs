/*
 * Holds one row of create, read, update and delete flags for a user group on one module content
 * item within a module, with its creation time.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class PreComputedModuleContentPermission
    {
        public int UserGroupId { get; set; }
        public int ModuleContentId { get; set; }
        public int ModuleId { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public DateTimeOffset Created { get; set; }
    }
}
