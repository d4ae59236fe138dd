/*
 * Module permission contract: a ModulePermission row by module id, module ids for the user, bulk
 * add from DTOs, and DeletePermissionNotInListOfModules, which takes module ids.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlModulePermissionRepository : ISQLiteDatabaseBase
    {
        ModulePermission GetByModuleId(int moduleId);

        void DeletePermissionNotInListOfModules(List<int> moduleIds);

        List<int> GetModuleIdForUser();

        void AddModulePermissions(List<ModulePermissionDTO> permissions);
    }
}
