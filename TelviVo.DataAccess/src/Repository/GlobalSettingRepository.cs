/*
 * Downloads the global settings from the company server when a network is available and mirrors
 * them into the local SQLite table. Single settings are read back by name from that table. When
 * the device is offline or the request fails, the stored settings stay unchanged.
 */
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace TelviVo.DataAccess.Repository
{
    public class GlobalSettingRepository : Repository<GlobalSetting>, IGlobalSettingRepository
    {
        public async Task LoadGlobalSettings()
        {
            var globals = new List<GlobalSettingDTO>();

            // make sure we are connected to the network
            if (this.UoW.Admins.ConnectedToNetwork())
            {
                // get the global settings from the net
                string url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetGlobalSettings);
                // Awaited, unlike the body read below, which blocks on .Result.
                HttpResponseMessage response = await GetClient().GetAsync(url);

                // if good get the settings
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    string body = response.Content.ReadAsStringAsync().Result;
                    globals = JsonConvert.DeserializeObject<GlobalSettingReturn>(body).value;

                    // save back anyway, even if its blank, will remove current values from
                    // the database
                    SaveGlobalSetting(globals);
                }
            }
        }

        public SQLiteAccess.Tables.GlobalSetting GetGlobalSettingByName(string name)
        {
            return SqlUoW.GlobalSettings.GetGlobalSettingByName(name);
        }

        /// <summary>
        /// Adds the downloaded settings and then deletes rows whose settings are not in the list,
        /// all in one transaction. Settings the server stops returning are removed locally.
        /// </summary>
        private void SaveGlobalSetting(List<GlobalSettingDTO> settings)
        {
            SqlUoW.GlobalSettings.BeginTransaction();
            SqlUoW.GlobalSettings.AddGlobalSettings(settings);
            SqlUoW.GlobalSettings.DeleteGlobalSettingsNotInList(settings);
            SqlUoW.GlobalSettings.CommitTransaction();
        }
    }
}
