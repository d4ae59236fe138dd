/*
 * Carries one row of create, read, update and delete flags that ties a user group to a module and
 * one of its contents.
 */
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class PreComputedModuleContentPermissionDTO {
        public int PreComputedModulePermissionId { get; set; }
        public int ModuleId { get; set; }
        public int ModuleContentId { get; set; }
        public int UserGroupId { get; set; }
        public Boolean Create { get; set; }
        public Boolean Read { get; set; }
        public Boolean Update { get; set; }
        public Boolean Delete { get; set; }
    }
}
