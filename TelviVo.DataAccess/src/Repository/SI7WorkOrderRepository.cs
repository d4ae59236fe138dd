/*
 * Talks to the company server's SI7 endpoints over HTTP: it reads a visibility flag, logs in,
 * fetches the lists a work order is built from (L1 to L4 levels, equipment groups, styles and
 * problem codes) and posts the finished order. A static flag set by SI7isRestConfigured decides
 * for every later call which of two endpoint sets is used and whether the request body carries a
 * token. SI7Visibility refreshes that flag, so it should run before the list and send calls. Each
 * call appends a resource path to SqlUoW.Sessions.CompanyURL, builds its JSON by hand with escaped
 * strings and unwraps the reply's value property.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.DataAccess.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviVo.DataAccess.Properties;
using SQLiteData = TelviVo.SQLiteAccess.Tables;
using SQLiteRepository = TelviVo.SQLiteAccess.Repository;

namespace TelviVo.DataAccess.Repository
{
    /// <summary>
    /// Reads and posts SI7 data over HTTP; the GalralinSite type argument only satisfies the base
    /// repository, whose write methods this class overrides.
    /// </summary>
    public class SI7WorkOrderRepository : Repository<SQLiteData.GalralinSite>, ISI7WorkOrderRepository
    {
        /// <summary>
        /// Each SQLite repository below is created on first access through its property and then
        /// reused by this instance.
        /// </summary>
        private SQLiteRepository.SqlGalralinFloorRepository _floorRepository;
        private SQLiteRepository.SqlGalralinProblemAreaRepository _problemAreaRepository;
        private SQLiteRepository.SqlGalralinCategoryRepository _categoryRepository;
        private SQLiteRepository.SqlGalralinTaskRepository _taskRepository;
        /// <summary>
        /// Shared by all instances and false at start. Only SI7isRestConfigured sets it, while
        /// every list call and SendSI7Workorder read it to choose the plain or REST endpoint and
        /// whether the token goes in the body, so the result of the last check applies until the
        /// next one.
        /// </summary>
        static bool isRestConfigured;

        SQLiteRepository.SqlGalralinFloorRepository FloorRepository
        {
            get
            {
                return _floorRepository ?? (_floorRepository = new SQLiteRepository.SqlGalralinFloorRepository());
            }
        }

        SQLiteRepository.SqlGalralinProblemAreaRepository ProblemAreaRepository
        {
            get
            {
                return _problemAreaRepository ?? (_problemAreaRepository = new SQLiteRepository.SqlGalralinProblemAreaRepository());
            }
        }

        SQLiteRepository.SqlGalralinCategoryRepository CategoryRepository
        {
            get
            {
                return _categoryRepository ?? (_categoryRepository = new SQLiteRepository.SqlGalralinCategoryRepository());
            }
        }

        SQLiteRepository.SqlGalralinTaskRepository TaskRepository
        {
            get
            {
                return _taskRepository ?? (_taskRepository = new SQLiteRepository.SqlGalralinTaskRepository());
            }
        }

        /// <summary>
        /// Refreshes isRestConfigured first, then asks the visibility endpoint; returns true when
        /// its value is exactly "true" (case-sensitive), otherwise falls back to the flag. Example:
        /// visibility answers "false" but the REST check answered "true", so the result is true.
        /// Offline nothing is refreshed and the flag left by an earlier call (false at start) is
        /// returned. Both HTTP calls wait synchronously through Result.
        /// </summary>
        public bool SI7Visibility()
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                this.SI7isRestConfigured();

                string uri = SqlUoW.Sessions.CompanyURL + string.Format(Resources.SI7_Visibility);

                var response = this.GetClient().GetAsync(uri).Result;

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = response.Content.ReadAsStringAsync().Result;

                    var output = JsonConvert.DeserializeObject<WorkOrderResponseDTO>(content);

                    if(output.value.Equals("true"))
                    {
                        return true;
                    }
                    else
                    {
                        return isRestConfigured;
                    }
                }
                else
                {
                    return isRestConfigured;
                }
            }
            else
            {
                return isRestConfigured;
            }
        }

        /// <summary>
        /// Resets the flag to false before asking, so a failed status or any value other than
        /// "true" leaves REST mode off; offline the previous value is kept. The posted body is an
        /// empty string.
        /// </summary>
        public void SI7isRestConfigured()
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                isRestConfigured = false;

                string uri = SqlUoW.Sessions.CompanyURL + string.Format(Resources.SI7_isRestConfigured);

                var iContent = new StringContent("", Encoding.UTF8, Resources.MediaTypeJson);

                var response = this.GetClient().PostAsync(uri, iContent).Result;

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = response.Content.ReadAsStringAsync().Result;

                    var output = JsonConvert.DeserializeObject<WorkOrderResponseDTO>(content);

                    if (output.value.Equals("true"))
                    {
                        isRestConfigured = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the server's value field, or an empty string when offline or when the status is
        /// not successful; network exceptions reach the caller.
        /// </summary>
        public async Task<string> SI7_Login(string email)
        {
            return await this.SI7Login(email);
        }

        private async Task<string> SI7Login(string email)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string uri = SqlUoW.Sessions.CompanyURL + Resources.SI7_Login;

                // The email is escaped for a single-quoted literal, so o'x is sent as o\'x and its
                // apostrophe cannot end the quoted value.
                var iContent = new StringContent("{ 'email' : '" + EscapeJsonText(email) +"' }", Encoding.UTF8,
                    Resources.MediaTypeJson);

                // ConfigureAwait(false) lets the rest run off the caller's context; the using
                // disposes the response once the value has been read.
                using (var response = await this.GetClient().PostAsync(uri, iContent).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        var output = JsonConvert.DeserializeObject<WorkOrderResponseDTO>(content);

                        return output.value;
                    }
                    else
                        return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Swallows every exception and returns null in that case, whereas offline or a failed
        /// status yields an empty list; callers must tell null (error) apart from empty.
        /// </summary>
        public async Task<List<SQLiteData.SI7_L1Basic>> SI7_GetL1Basics(string token, string email)
        {
            List<SQLiteData.SI7_L1Basic> l1Basics = null;

            try
            {
                l1Basics = await this.GetL1Basics(token, email);
            }
            catch (Exception)
            {
            }

            return l1Basics;
        }

        private async Task<List<SQLiteData.SI7_L1Basic>> GetL1Basics(string token, string email)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                // The flag picks both the endpoint and the body: with token "t" and email "e" the
                // plain body is { 'token' : 't', 'email' : 'e' } and the REST body is { 'email' :
                // 'e' }.
                string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_GetL1Basics : Resources.SI7_GetRestL1Basics);

                var iContent = new StringContent((!isRestConfigured ? "{ 'token' : '"+ EscapeJsonText(token)+"'," : "{") + " 'email' : '" + EscapeJsonText(email) + "' }", 
                    Encoding.UTF8, Resources.MediaTypeJson);

                using (var response = await this.GetClient().PostAsync(uri, iContent).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        // The reply is an object whose value property holds the list, and that
                        // list is returned as is.
                        var l1Basics = JsonConvert.DeserializeObject<L1Basics>(content);

                        return l1Basics.value;
                    }
                    else
                        return new List<SQLiteData.SI7_L1Basic>();
                }
            }
            else
            {
                return new List<SQLiteData.SI7_L1Basic>();
            }
        }

        /// <summary>
        /// Same error contract as SI7_GetL1Basics: null after an exception, an empty list when
        /// offline or on a failed status.
        /// </summary>
        public async Task<List<SQLiteData.SI7_L2Basic>> SI7_GetL2Basics(string token, string email, int l1Basic)
        {
            List<SQLiteData.SI7_L2Basic> l2Basics = null;

            try
            {
                l2Basics = await this.GetL2Basics(token, email, l1Basic);
            }
            catch (Exception)
            {
            }

            return l2Basics;
        }

        private async Task<List<SQLiteData.SI7_L2Basic>> GetL2Basics(string token, string email,int l1Basic)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_GetL2Basics : Resources.SI7_GetRestL2Basics);

                // Numeric selectors go as quoted strings, so l1Basic 12 becomes 'L1' : '12'. The
                // REST body drops only the token field.
                var iContent = new StringContent((!isRestConfigured ? "{ 'token' : '" + EscapeJsonText(token) + "'," : "{") + " 'email' : '" + EscapeJsonText(email) +"',   'L1' : '"+ l1Basic.ToString() +"' }", 
                    Encoding.UTF8, Resources.MediaTypeJson);

                using (var response = await this.GetClient().PostAsync(uri, iContent).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        var l2Basics = JsonConvert.DeserializeObject<L2Basics>(content);

                        return l2Basics.value;
                    }
                    else
                        return new List<SQLiteData.SI7_L2Basic>();
                }
            }
            else
            {
                return new List<SQLiteData.SI7_L2Basic>();
            }
        }

        /// <summary>
        /// Unlike the L1 and L2 wrappers this one catches nothing, so network or JSON exceptions
        /// reach the caller.
        /// </summary>
        public async Task<List<SQLiteData.SI7_L3Basic>> SI7_GetL3Basics(string token, string email, int l1Basic, int l2Basic)
        {
            return await this.GetL3Basics(token, email, l1Basic, l2Basic);
        }

        private async Task<List<SQLiteData.SI7_L3Basic>> GetL3Basics(string token, string email, int l1Basic,int l2Basic)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_GetL3Basics : Resources.SI7_GetRestL3Basics);

                var iContent = new StringContent((!isRestConfigured ? "{ 'token' : '" + EscapeJsonText(token) + "'," : "{") + " 'email' : '" + EscapeJsonText(email) + "',   'L1' : '" + l1Basic.ToString() + "', 'L2' : '" + l2Basic.ToString() +"' }",
                    Encoding.UTF8, Resources.MediaTypeJson);

                // Unlike the L1 and L2 requests, this response is not wrapped in a using and the
                // await resumes on the caller's context.
                var response = await this.GetClient().PostAsync(uri, iContent);

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    var l3Basics = JsonConvert.DeserializeObject<L3Basics>(content);

                    return l3Basics.value;
                }
                else
                    return new List<SQLiteData.SI7_L3Basic>();
            }
            else
            {
                return new List<SQLiteData.SI7_L3Basic>();
            }
        }

        /// <summary>
        /// Also lets exceptions through to the caller.
        /// </summary>
        public async Task<List<SQLiteData.SI7_L4Basic>> SI7_GetL4Basics(string token, string email, int l1Basic, int l2Basic, int l3Basic)
        {
            return await this.GetL4Basics(token, email, l1Basic, l2Basic, l3Basic);
        }

        private async Task<List<SQLiteData.SI7_L4Basic>> GetL4Basics(string token, string email, int l1Basic, int l2Basic, int l3Basic)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_GetL4Basics : Resources.SI7_GetRestL4Basics34);

                // Adds L3 to the L1 and L2 selectors; all three ints are sent as quoted strings.
                var iContent = new StringContent((!isRestConfigured ? "{ 'token' : '" + EscapeJsonText(token) + "'," : "{") + " 'email' : '" + EscapeJsonText(email) + "',   'L1' : '" + l1Basic.ToString() + "', 'L2' : '" + l2Basic.ToString() + "', 'L3' : '" + l3Basic.ToString() + "' }",
                    Encoding.UTF8, Resources.MediaTypeJson);

                var response = await this.GetClient().PostAsync(uri, iContent);

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    var l4Basics = JsonConvert.DeserializeObject<L4Basics>(content);

                    return l4Basics.value;
                }
                else
                    return new List<SQLiteData.SI7_L4Basic>();
            }
            else
            {
                return new List<SQLiteData.SI7_L4Basic>();
            }
        }

        /// <summary>
        /// No exception wrapper here. In REST mode the posted body is an empty string rather than a
        /// JSON object, because the plain body's only field is the token.
        /// </summary>
        public async Task<List<SQLiteData.SI7_EquipmentGroup>> GetEquipmentGroups(string token)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_GetEquipGroupsListBasics : Resources.SI7_GetRestEquipGroupsList);

                var iContent = new StringContent(!isRestConfigured ? "{ 'token' : '" + EscapeJsonText(token) + "' }" : "",
                    Encoding.UTF8, Resources.MediaTypeJson);

                var response = await this.GetClient().PostAsync(uri, iContent);

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    var equipmentGroups = JsonConvert.DeserializeObject<EquipmentGroups>(content);

                    return equipmentGroups.value;
                }
                else
                    return new List<SQLiteData.SI7_EquipmentGroup>();
            }
            else
            {
                return new List<SQLiteData.SI7_EquipmentGroup>();
            }
        }

        public async Task<List<SQLiteData.SI7_EquipmentStyle>> GetEquipmentStyles(string token, int equipGroupNumber)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_GetEquipStyleListBasics : Resources.SI7_GetRestEquipStyleList);

                // The selected group number goes as E1, so 4 becomes 'E1' : '4'.
                var iContent = new StringContent((!isRestConfigured ? "{ 'token' : '" + EscapeJsonText(token) + "'," : "{") + " 'E1' : '" + equipGroupNumber.ToString() +"' }",
                    Encoding.UTF8, Resources.MediaTypeJson);

                var response = await this.GetClient().PostAsync(uri, iContent);

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    var equipmentStyles = JsonConvert.DeserializeObject<EquipmentStyles>(content);

                    return equipmentStyles.value;
                }

                // On a failed status the body is read and dropped before the empty list is
                // returned.
                await response.Content.ReadAsStringAsync();

                return new List<SQLiteData.SI7_EquipmentStyle>();
            }
            else
            {
                return new List<SQLiteData.SI7_EquipmentStyle>();
            }
        }

        /// <summary>
        /// Same pattern, keyed by equipment style as E2; an empty list when offline or on failure,
        /// and exceptions propagate.
        /// </summary>
        public async Task<List<SQLiteData.SI7_ProblemCode>> GetProblemCodes(string token, int equipStyleNumber)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_GetProblemCodeListBasics : Resources.SI7_GetRestProblemCodeList);

                var iContent = new StringContent((!isRestConfigured ? "{ 'token' : '" + EscapeJsonText(token) + "'," : "{") + " 'E2' : '" + equipStyleNumber.ToString() +"' }",
                    Encoding.UTF8, Resources.MediaTypeJson);

                var response = await this.GetClient().PostAsync(uri, iContent);

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    var problemCodes = JsonConvert.DeserializeObject<ProblemCodes>(content);

                    return problemCodes.value;
                }
                else
                    return new List<SQLiteData.SI7_ProblemCode>();
            }
            else
            {
                return new List<SQLiteData.SI7_ProblemCode>();
            }
        }

        /// <summary>
        /// Posts the work order synchronously through Result, without the connectivity check the
        /// other calls make. Success returns the server's value with IsSuccessful true; any
        /// non-success status returns a fixed failure message with IsSuccessful false.
        /// </summary>
        public GalralinResponseDTO SendSI7Workorder(string token, string email, int l1Basic, int l2Basic, int l3Basic, string l4Basic, 
            string problemCode, string problemDetails, SI7WorkOrderDTO sI7WorkOrderDTO)
        {
            string uri = SqlUoW.Sessions.CompanyURL + (!SI7WorkOrderRepository.isRestConfigured ? Resources.SI7_CreateWorkOrder : Resources.SI7_CreateRestWorkOrder);

            string json;

            // In REST mode L1 to L4 and ProblemCode come from the DTO's City, Address, Area, Space
            // and ProblemCode, plus its currency and customer numbers; the token and the selector
            // parameters are not sent.
            if (SI7WorkOrderRepository.isRestConfigured)
            {
                json = "{ 'email' : '" + EscapeJsonText(email) + "', 'L1' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.City)) + "', 'L2' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.Address)) + "', 'L3' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.Area)) + "','L4' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.Space)) +
                    "','ProblemCode' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.ProblemCode)) + "','ProblemDetails' : '" + EscapeJsonText(problemDetails) + "','CurrencyCode' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.CurrencyCode)) + "','customerNumber' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.RestCustomerNumber)) + 
                    "','customerSiteNumber' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.CustomerSiteNumber)) + "' }";
            }
            else
            {
                // The plain body takes L1 from the DTO's City, L2 and L3 from the ints, and L4 and
                // ProblemCode from the string parameters. Convert.ToString plus EscapeJsonText
                // turns null DTO fields into empty strings.
                json = "{ 'token' : '" + EscapeJsonText(token) + "', 'email' : '" + EscapeJsonText(email) + "', 'L1' : '" + EscapeJsonText(Convert.ToString(sI7WorkOrderDTO.City)) + "', 'L2' : '" + l2Basic.ToString() + "', 'L3' : '" + l3Basic.ToString() +
                    "','L4' : '" + EscapeJsonText(l4Basic) + "','ProblemCode' : '" + EscapeJsonText(problemCode) + "','ProblemDetails' : '" + EscapeJsonText(problemDetails) + "' }";
            }

            var iContent = new StringContent(json, Encoding.UTF8, Resources.MediaTypeJson);

            var response = this.GetClient().PostAsync(uri, iContent).Result;

            if (response.IsSuccessStatusCode && response.Content != null)
            {
                var content = response.Content.ReadAsStringAsync().Result;

                var workOrderResponse = JsonConvert.DeserializeObject<WorkOrderResponseDTO>(content);

                return new GalralinResponseDTO() { Response = workOrderResponse.value, IsSuccessful = true };
            }
            else
            {
                return new GalralinResponseDTO() { Response = "Failed to send workorder", IsSuccessful = false };
            }
        }

        /// <summary>
        /// JsonConvert.ToString with a single-quote delimiter escapes backslashes, control
        /// characters and the apostrophe, then Substring removes the surrounding quotes. Example:
        /// O'Neil becomes 'O\'Neil' and is returned as O\'Neil; null becomes '' and returns an
        /// empty string.
        /// </summary>
        private static string EscapeJsonText(string value)
        {
            var quoted = JsonConvert.ToString(value ?? string.Empty, '\'');
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Writes through this class are not supported: Add, Delete and Update each throw
        /// NotImplementedException.
        /// </summary>
        public override int Add(SQLiteData.GalralinSite entity)
        {
            throw new NotImplementedException();
        }

        public override void Delete(int id)
        {
            throw new NotImplementedException();
        }

        public override void Update(SQLiteData.GalralinSite entity)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Response envelopes: each reply is a JSON object whose value property holds the list. A reply
    /// without value leaves the list null, and that null is what the calling method returns.
    /// </summary>
    public class L1Basics
    {
        public List<SQLiteData.SI7_L1Basic> value { get; set; }
    }

    public class L2Basics
    {
        public List<SQLiteData.SI7_L2Basic> value { get; set; }
    }

    public class L3Basics
    {
        public List<SQLiteData.SI7_L3Basic> value { get; set; }
    }

    public class L4Basics
    {
        public List<SQLiteData.SI7_L4Basic> value { get; set; }
    }

    public class EquipmentGroups
    {
        public List<SQLiteData.SI7_EquipmentGroup> value { get; set; }
    }

    public class EquipmentStyles
    {
        public List<SQLiteData.SI7_EquipmentStyle> value { get; set; }
    }

    public class ProblemCodes
    {
        public List<SQLiteData.SI7_ProblemCode> value { get; set; }
    }
}
