/*
 * Recent content contract. Saving takes MobileRecentModuleContent entities, with doSync defaulting
 * to false. Reads return hydrated content DTOs, with maxList defaulting to 10.
 */
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlRecentModuleContentRepository : ISQLiteDatabaseBase
    {
        void SaveRecentModuleContent(IList<MobileRecentModuleContent> recentModuleContent, bool doSync= false);

        List<ModuleContentHydratedDTO> GetRecentModuleContent(int maxList =10);
    }

}
