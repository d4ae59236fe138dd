/*
 * Contract for content-to-content link rows, read as a list of related rows for a module content
 * id and a module-module id.
 */
using System.Collections.Generic;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlModuleContentModuleContentRepository : ISQLiteDatabaseBase
    {
        List<ModuleContentModuleContent> GetRelated(int moduleContentId, int moduleModuleId);
    }
}
