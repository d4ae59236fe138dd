/*
 * Extends the generic ModuleDTO repository with loading, fetching and uploading hydrated modules,
 * listing the user's modules, and reading or loading the user's module permissions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IModuleRepository : IRepository<ModuleDTO>
    {
        List<ModuleHydratedDTO> LoadHydratedModules(List<int> ids);

        List<ModuleHydratedDTO> GetHydratedModules(List<int> moduleIds);

        Task<ModuleHydratedDTO> GetHydratedModule(int moduleId);

        void UploadHydratedModules();

        List<ModuleHydratedDTO> GetModulesForUser();

        List<SQLiteAccess.Tables.ModulePermission> GetUserModulePermissions();
        /// <summary>
        /// The module id list defaults to null.
        /// </summary>
        void LoadUserModulePermissions(List<int> moduleIds = null);
    }
}
