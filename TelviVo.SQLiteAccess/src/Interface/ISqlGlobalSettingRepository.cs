/*
 * Global setting contract. Reads return GlobalSetting rows, either all of them or one by name.
 * Writes take GlobalSettingDTO lists, including DeleteGlobalSettingsNotInList, which compares
 * against DTOs rather than ids.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlGlobalSettingRepository : ISQLiteDatabaseBase
    {
        List<GlobalSetting> GetGlobalSettings();

        GlobalSetting GetGlobalSettingByName(string name);

        void AddGlobalSettings(List<GlobalSettingDTO> globalSettings);

        void DeleteGlobalSettingsNotInList(List<GlobalSettingDTO> globalSettings);
    }
}
