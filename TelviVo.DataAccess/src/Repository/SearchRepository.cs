/*
 * Sends a module-content search request as JSON in a POST to the session's company URL joined with
 * a configured path. It blocks until the reply arrives and turns a successful body into a result
 * object.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Search.TransferObjects;

namespace TelviVo.DataAccess.Repository
{
    public class SearchRepository : Repository<UserGroup>, ISearchRepository
    {
        public ModuleContentSearchResult GeoSearch(ModuleContentSearchRequest request)
        {
            var url = SqlUoW.Sessions.CompanyURL + Resources.SearchModuleContentURL;
            var requestString = JsonConvert.SerializeObject(request);
            var response = base.GetClient().PostAsync(url, new StringContent(requestString, Encoding.UTF8, Resources.MediaTypeJson)).Result;
            if (response.IsSuccessStatusCode && response.Content != null)
            {
                return JsonConvert.DeserializeObject<ModuleContentSearchResult>(response.Content.ReadAsStringAsync().Result);
            }

            // Any non-success status or a missing body ends here, with the status code and reason
            // phrase in the message.
            throw new Exception("Error in GeoSearch: " + response.StatusCode + " - " + response.ReasonPhrase);
        }
    }
}
