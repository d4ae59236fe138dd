/*
 * Admin contract that adds table dropping and a lookup that takes a module DTO and a module
 * content DTO and returns a string.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlAdminRepository : ISQLiteDatabaseBase
    {
        void DropTables();

        string GetPrimaryModuleAttributeContentValue(ModuleHydratedDTO module, ModuleContentHydratedDTO content);
    }
}
