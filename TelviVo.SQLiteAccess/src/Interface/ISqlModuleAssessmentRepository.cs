/*
 * Module-assessment link contract that adds only an existence check on a module id and assessment
 * id pair.
 */
namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlModuleAssessmentRepository : ISQLiteDatabaseBase
    {
        bool Exists(int ModuleId, int AssessmentId);
    }
}
