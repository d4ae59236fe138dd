/*
 * Returns the link rows that join one module content to others under one ModuleModuleId, limited
 * to the session's user group and company.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlModuleContentModuleContentRepository : SQLiteDatabaseBase, ISqlModuleContentModuleContentRepository
    {
        private static object locker = DatabaseLocker;

        public List<ModuleContentModuleContent> GetRelated(int moduleContentId, int moduleModuleId)
        {
            lock (locker)
            {
                // The content id is bound twice to match either side of a link, e.g. id 5 finds
                // rows with Left 5 or Right 5. UserGroupId.Value throws when the session has no
                // group.
                var results =
                    Database.Query<ModuleContentModuleContent>(
                        "select * from ModuleContentModuleContent where (LeftModuleContentId = ? or RightModuleContentId = ?) and ModuleModuleId = ? and UserGroupId = ? and CompanyId = ?",
                        moduleContentId, moduleContentId, moduleModuleId,
                        SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId);
                return results;
            }
        }
    }
}
