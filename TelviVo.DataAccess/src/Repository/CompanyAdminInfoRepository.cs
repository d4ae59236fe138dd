/*
 * Fetches the company admin info from the server at the session's company URL and stores it in the
 * local SQLite database through the SQL unit of work. When the device is offline, or the response
 * status is not successful, nothing is written and the method just completes.
 */
using TelviVo.DataAccess.Interfaces;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.TransferObjects;
using SQLiteData = TelviVo.SQLiteAccess.Tables;
using SQLiteRepository = TelviVo.SQLiteAccess.Repository;

namespace TelviVo.DataAccess.Repository
{
    public class CompanyAdminInfoRepository : Repository<CompanyAdminInfoDTO>, ICompanyAdminInfoRepository
    {
        public async Task LoadCompanyAdminInfo()
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                var uri = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetCompanyAdminInfo);

                var response = await this.GetClient().GetAsync(uri);

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    // Result waits synchronously for the body, even inside this async method.
                    var content = response.Content.ReadAsStringAsync().Result;

                    var companyAdminInfo = JsonConvert.DeserializeObject<CompanyAdminInfoDTO>(content);

                    SqlUoW.CompanyAdminInfo.InsertCompanyAdminInfo(companyAdminInfo);
                }

            }
        }
    }
}
