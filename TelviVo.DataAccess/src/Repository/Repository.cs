/*
 * Reads and writes entities of type T through a web API and caches recent module content in a
 * local SQLite store. The constructor turns T's name into an endpoint and a key property. Every
 * request goes through one lazily built HttpClient. That client carries the session's bearer token
 * and default headers, and a retry handler that refreshes or re-logs in once after a 401. Failures
 * are logged through the data-access UoW and usually thrown. The derived
 * RecentModuleContentRepository adds calls that move recent content between the server, the SQLite
 * store and module content loading.
 */
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using S_SQLiteAccess = TelviVo.SQLiteAccess.UoW.UoW;

namespace TelviVo.DataAccess.Repository
{
    /// <summary>
    /// This class implements calling the webservice to perform the requests.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Repository<T> : IRepository<T> where T : class
    {
        /// <summary>
        /// Because these statics live in a generic class, each closed type such as
        /// Repository&lt;UserDTO&gt; has its own UoW instances and its own HttpClient.
        /// </summary>
        private string controller;
        private PropertyInfo info;
        private static DataAccess.UoW.UoW _uoW;
        private static  S_SQLiteAccess _sqluow;

        /// <summary>
        /// The UoW for performing tasks.
        /// </summary>
        public DataAccess.UoW.UoW UoW => _uoW ?? (_uoW = new DataAccess.UoW.UoW());

        /// <summary>
        /// The UoW for performing tasks.
        /// </summary>
        public static S_SQLiteAccess SqlUoW => _sqluow ?? (_sqluow = new S_SQLiteAccess());

        private static HttpClient _staticClient;

        /// <summary>
        /// The webservice http client.
        /// </summary>
        public static HttpClient StaticClient => _staticClient;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Repository()
        {
            // For T named "UserDTO" this gives controller "Users" and looks for a property
            // "UserId" declared directly on T; if none exists, info is null, and Add and Update
            // depend on it.
            var thisType = typeof(T);
            controller = thisType.Name.Replace("DTO", "") + "s";
            info = thisType.GetTypeInfo().GetDeclaredProperty(thisType.Name.Replace("DTO", "") + "Id");
        }

        /// <summary>
        /// Class for deserializing the returned list.
        /// </summary>
        public class AllEntities
        {
            /// <summary>
            /// Filled from the response's "value" array, so GetAll expects the list wrapped in an
            /// object rather than a bare JSON array.
            /// </summary>
            public List<T> value;
        }

        /// <summary>
        /// Called to retrieve all entities.
        /// </summary>
        /// <returns></returns>
        public virtual IQueryable<T> GetAll()
        {
            var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.API, controller);
            // Blocks on the async call, so the calling thread waits for the whole request,
            // including any retry done by RetryMessageHandler.
            var result = GetClient().GetAsync(url).Result;

            if (result.IsSuccessStatusCode && result.Content != null)
            {
                var loadall = Newtonsoft.Json.JsonConvert.DeserializeObject<AllEntities>(result.Content.ReadAsStringAsync().Result);
                return loadall.value.AsQueryable();
            }

            throw logError($"Error in {controller} GetAll: ", result);
        }

        /// <summary>
        /// Called to retrieve an entity.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual T Find(int id)
        {
            // The key is appended in parentheses, so id 42 adds "(42)" after the controller
            // segment.
            var url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.API, controller) + $"({id})";
            var result = GetClient().GetAsync(url).Result;

            if (result.IsSuccessStatusCode && result.Content != null)
            {
                var contentString = result.Content.ReadAsStringAsync().Result;
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(contentString);
            }

            throw logError($"Error in {controller} Get: ", result);
        }

        /// <summary>
        /// Called to add an entity.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual int Add(T entity)
        {
            var api = Resources.API;
            var addAddress = SerializeToJson(entity);
            var url = SqlUoW.Sessions.CompanyURL + string.Format(api, controller);
            var result = GetClient().PostAsync(url, new StringContent(addAddress, System.Text.Encoding.UTF8, Resources.MediaTypeJson)).Result;

            if (result.IsSuccessStatusCode && result.Content != null)
            {
                var contentString = result.Content.ReadAsStringAsync().Result;
                var newrow = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(contentString);
                // The new key is read from the server's echoed entity, not from the entity passed
                // in, since SerializeToJson may have dropped its Id.
                return (int)typeof(T).GetTypeInfo().GetDeclaredProperty(info.Name).GetValue(newrow);
            }

            // Unlike the other calls, a failed add is logged but not thrown; callers get 0 and
            // must treat it as failure.
            logError($"Error in {controller} Add: ", result);
            return 0;
        }

        /// <summary>
        /// Called to update an entity
        /// </summary>
        /// <param name="entity"></param>
        public virtual void Update(T entity)
        {
            // Casts the key property to int, so the key on T must be an int.
            var id = (int)info.GetValue(entity);
            var api = Resources.API;
            var url = SqlUoW.Sessions.CompanyURL + string.Format(api, controller) + $"({id})";

            var result = GetClient()
                .PutAsync(url, new StringContent(SerializeToJson(entity),
                System.Text.Encoding.UTF8, Resources.MediaTypeJson))
                .Result;

            if (result.IsSuccessStatusCode)
                return;

            throw logError($"Error in {controller} Add: ", result);
        }

        /// <summary>
        /// Called to delete an entity
        /// </summary>
        /// <param name="id"></param>
        public virtual void Delete(int id)
        {
            var api = Resources.API;
            var url = SqlUoW.Sessions.CompanyURL + string.Format(api, controller) + $"({id})";
            var result = GetClient().DeleteAsync(url).Result;

            if (result.IsSuccessStatusCode)
                return;

            throw logError($"Error in {controller} Add: ", result);
        }

        /// <summary>
        /// Logs the error and returns the exception to be thrown
        /// </summary>
        /// <param name="message"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private Exception logError(string message, HttpResponseMessage response)
        {
            // For a 404 the text reads like "Error in Users GetAll: NotFound - Not Found"; the
            // same text goes into both the log entry and the exception the caller throws.
            var logEntry = new LogDTO()
            {
                Message = message + (response != null ? response.StatusCode + " - " + response.ReasonPhrase : ""),
                Ex = new Exception(message + (response != null ? response.StatusCode + " - " + response.ReasonPhrase : "")),
            };
            UoW.Logs.LogMessage(logEntry);
            return logEntry.Ex;
        }

        /// <summary>
        /// Creates the HTTP Client with authorization included
        /// </summary>
        /// <returns></returns>
        private HttpClient CreateClient()
        {
            // Without a stored session no client is built. GetClient then keeps returning null and
            // tries again on its next call.
            if (!SqlUoW.Sessions.SessionExists())
                return null;

            // The retry handler wraps the real handler, so every request from this client gets the
            // 401 refresh-and-retry behaviour.
            var handler = new RetryMessageHandler(new HttpClientHandler());

            var client = new HttpClient(handler);
            client.DefaultRequestHeaders.Add(Resources.Authorization, SqlUoW.Sessions.BearerToken);
            // Only whole hours are sent: a local offset of +5:30 produces "5".
            client.DefaultRequestHeaders.Add(Resources.OffsetToUtc, TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Hours.ToString());
            client.DefaultRequestHeaders.Add(Resources.IsMobile, Resources.IsMobile);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(Resources.MediaTypeJson));
            client.MaxResponseContentBufferSize = 2147483647;
            // 360000 ms is a six-minute timeout per request.
            client.Timeout = TimeSpan.FromMilliseconds(360000);

            return client;
        }

        /// <summary>
        /// Called to get the HTTP client
        /// </summary>
        /// <returns></returns>
        public HttpClient GetClient()
        {
            // Lazy creation on first use; the client is then shared by every instance of this
            // closed Repository type.
            if (StaticClient == null)
                _staticClient = CreateClient();
            return StaticClient;
        }

        /// <summary>
        /// In the case of expiration of the token, the client needs to be updated.
        /// </summary>
        protected void UpdateClient()
        {
            if (StaticClient == null)
            {
                _staticClient = CreateClient();
                return;
            }
            // Clearing the defaults removes the offset and mobile headers set in CreateClient;
            // only authorization and Accept are put back.
            StaticClient.DefaultRequestHeaders.Clear();
            StaticClient.DefaultRequestHeaders.Add(Resources.Authorization, SqlUoW.Sessions.BearerToken);
            StaticClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(Resources.MediaTypeJson));
        }

        /// <summary>
        /// Called to serialize the Json string to be sent without the Id.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string SerializeToJson(T entity)
        {
            var thisContent = Newtonsoft.Json.JsonConvert.SerializeObject(entity);
            // Matches only a key spelled exactly "Id" with its quotes, so a key such as "UserId"
            // is not touched, and it takes the first match anywhere in the JSON text.
            var idIdx = thisContent.IndexOf("\"Id\"");
            if (idIdx > -1)
            {
                // For {"Id":5,"Name":"a"}, idIdx is 1 and the next ",\"" sits 6 characters on, so
                // endIndex 7 removes "Id":5, and leaves {"Name":"a"}.
                var endIndex = thisContent.Substring(idIdx).IndexOf(",\"") + 1;
                if (endIndex > 0)
                    thisContent = thisContent.Remove(idIdx, endIndex);
                else
                    thisContent = thisContent.Substring(0, idIdx - 1) + "}";
            }

            return thisContent;
        }

        #region Private Classes

        /// <summary>
        /// https://stackoverflow.com/questions/10520048/calling-httpclient-wcf-service-using-await-error-the-request-was-aborted-could
        /// </summary>
        public class RetryMessageHandler : DelegatingHandler
        {
            /// <summary>
            /// With MaxRetries 1 the loop sends a request at most twice: the first try and one
            /// retry after a 401.
            /// </summary>
            private const int MaxRetries = 1;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="innerHandler"></param>
            public RetryMessageHandler(HttpMessageHandler innerHandler)
                : base(innerHandler)
            {

            }

            protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // This placeholder is always replaced, since the loop body runs at least once.
                var response = new HttpResponseMessage() { StatusCode = System.Net.HttpStatusCode.Unauthorized };
                for (int i = 0; i <= MaxRetries; ++i)
                {
                    // The token is re-read from a fresh SQLite session on each try, so a token
                    // refreshed on the first pass is used on the second; the stored value must be
                    // "scheme token", e.g. "Bearer abc" yields "abc".
                    request.Headers.Authorization = new AuthenticationHeaderValue("bearer", new S_SQLiteAccess().Sessions.BearerToken.Split(' ')[1]);
                    response = await base.SendAsync(request, cancellationToken);

                    // Stops on any non-401 reply, and after the last allowed try returns whatever
                    // came back, even another 401.
                    if (i >= MaxRetries || response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                        break;

                    var UoW = new DataAccess.UoW.UoW();

                    // First tries a token refresh; only if that fails does it log in again with
                    // the stored username, URL, company, email and password, throwing if that
                    // login also fails.
                    if (!UoW.Admins.RefreshToken())
                    {
                        if (UoW.Admins.Login(Repository<T>.SqlUoW.Sessions.Username, Repository<T>.SqlUoW.Sessions.CompanyURL, Repository<T>.SqlUoW.Sessions.CompanyId, Repository<T>.SqlUoW.Sessions.Email, Repository<T>.SqlUoW.Sessions.Password, false) != LoginStatus.Success)
                            throw new Exception("Unable to connect to web server");
                    }
                }
                return response;
            }
        }

        #endregion
    }

    /// <summary>
    /// This class implements the recent locations table.
    /// </summary>
    public class RecentModuleContentRepository : Repository<SQLiteAccess.Tables.RecentModuleContent>, IRecentModuleContentRepository
    {
        #region Private Classes

        /// <summary>
        /// RecentModuleContents results returned from WebAPI.
        /// </summary>
        public class RecentModuleContentResults
        {
            /// <summary>
            /// Server rows that LoadRecentModuleContent saves to SQLite and uses to pick which
            /// module content to load.
            /// </summary>
            public List<DataModel.Entities.MobileRecentModuleContent> value { get; set; }
        }

        /// <summary>
        /// Returned list of hydrated RecentModuleContents.
        /// </summary>
        public class RecentHydratedModuleContentResults
        {
            public List<ModuleContentHydratedDTO> value { get; set; }
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Loads the module content elements from the server.
        /// </summary>
        public void LoadRecentModuleContent()
        {
            // Offline, or on a failed response, this method does nothing and raises no error.
            if (UoW.Admins.ConnectedToNetwork())
            {
                var url = SqlUoW.Sessions.CompanyURL + Resources.GetRecentModuleContentURL;
                var result = GetClient().GetAsync(url).Result;

                if (result.IsSuccessStatusCode && result.Content != null)
                {
                    var contentString = result.Content.ReadAsStringAsync().Result;
                    var newrows = Newtonsoft.Json.JsonConvert.DeserializeObject<RecentModuleContentResults>(contentString).value;

                    // The rows are saved locally before module content is loaded, so the local
                    // list is kept even if loading content fails afterwards.
                    SqlUoW.RecentModuleContents.SaveRecentModuleContent(newrows, false);

                    // Newest first by Created, so module content is requested in most-recent
                    // order.
                    var lastx = newrows.OrderByDescending(x => x.Created).Select(x => x.ModuleContentId).ToList();
                    UoW.ModuleContents.LoadModuleContent(lastx, true);
                }
            }
        }

        /// <summary>
        /// Get Hydrated version of RecentLocations
        /// </summary>
        public async Task<IList<ModuleContentHydratedDTO>> GetRecentHydratedModuleContent()
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                var url = SqlUoW.Sessions.CompanyURL + Resources.GetRecentHydratedModuleContentURL;
                var result = await GetClient().GetAsync(url);

                if (result.IsSuccessStatusCode && result.Content != null)
                {
                    var contentString = await result.Content.ReadAsStringAsync();
                    var rows = Newtonsoft.Json.JsonConvert.DeserializeObject<RecentHydratedModuleContentResults>(contentString).value;
                    return rows.ToList();
                }


                // This error is thrown directly and is not logged through logError.
                throw new Exception("Error in GetRecentHydratedModuleContent: "  + result.StatusCode + " - " + result.ReasonPhrase);
            }
            else
            {
                // Offline the caller gets the local copy, capped at 10 rows.
                return SqlUoW.RecentModuleContents.GetRecentModuleContent(10);
            }
        }

        /// <summary>
        /// Called to upload locally saved recent ModuleContents.
        /// </summary>
        public void UploadRecentLocation()
        {
            var newRows = SqlUoW.RecentModuleContents.GetForUpload<SQLiteAccess.Tables.RecentModuleContent>();
            foreach (var thisById in newRows)
            {
                // DoSync is cleared and saved only after AddRecentLocation returns, so a row whose
                // upload throws keeps its flag.
                UoW.ModuleContents.AddRecentLocation(thisById.ModuleContentId);
                thisById.DoSync = false;
                SqlUoW.RecentModuleContents.Update(thisById);
            }
        }

        #endregion
    }
}
