/*
 * Checks whether a module is linked to an assessment, counting only rows that also belong to the
 * current session's user group and company, under the shared database lock.
 */
using System.Linq;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Repository
{
    public class SqlModuleAssessmentRepository : SQLiteDatabaseBase, ISqlModuleAssessmentRepository
    {
        private static readonly object locker = DatabaseLocker;

        public bool Exists(int moduleId, int assessmentId)
        {
            lock (locker)
            {
                return Database.Table<ModuleAssessment>().Any(
                    x => x.AssessmentId == assessmentId && x.ModuleId == moduleId &&
                         x.UserGroupId == SqlUoW.Sessions.UserGroupId &&
                         x.CompanyId == SqlUoW.Sessions.CompanyId);
            }
        }
    }
}
