/*
 * Configuration contract: a Configuration row for the user, read with no arguments, and adding a
 * default company configuration for a user group id.
 */
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlConfigurationRepository : ISQLiteDatabaseBase
    {
        Configuration GetConfigurationForUser();

        void AddDefaultCompanyConfiguration(int userGoupId);
    }
}
