/*
 * Loads global settings asynchronously and looks one up by name, returning the SQLite table row
 * rather than the GlobalSetting entity.
 */
using System.Threading.Tasks;
using TelviVo.DataModel.Entities;
using SQLiteTables = TelviVo.SQLiteAccess.Tables;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IGlobalSettingRepository : IRepository<GlobalSetting>
    {
        Task LoadGlobalSettings();
        SQLiteTables.GlobalSetting GetGlobalSettingByName(string name);
    }
}
