/*
 * Search attribute contract: loading attribute content DTOs for one module id, and a paged search
 * by module and search string that returns int ids.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlModuleAttributeSearchRepository : ISQLiteDatabaseBase
    {
        void LoadSearchAttributes(List<ModuleAttributeContentDTO> searchAttributeContents, int moduleId);

        List<int> Search(int moduleId, string searchString, int page, int pageSize);
    }
}
