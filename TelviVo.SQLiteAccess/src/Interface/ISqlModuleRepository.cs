/*
 * Module contract. It reads hydrated DTOs, one by id or a list by module ids, and Module rows for
 * the user. It also reads per-module attribute items, card settings by module id (one flag and two
 * row counts) and the module name. SaveModules takes hydrated DTOs, with doSync defaulting to
 * false.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlModuleRepository : ISQLiteDatabaseBase
    {
        void DeleteModulesWithNoUserRights();

        ModuleHydratedDTO GetHydratedModule(int moduleId);

        List<ModuleHydratedDTO> GetHydratedModules(List<int> moduleIds);

        void SaveModules(List<ModuleHydratedDTO> modules, bool doSync = false);

        List<Module> GetAllForUser();

        List<ModuleAttributeItem> GetAllModuleAttributes(int moduleId);

        bool GetFavoritesCardIsDisplayed(int moduleId);

        int GetRowsToDisplayOnFavoritesCard(int moduleId);

        int GetRowsToDisplayOnPlacesNearMeCard(int moduleId);

        string GetModuleName(int moduleId);

        void SetModuleCardOnOffFlag();
    }
}
