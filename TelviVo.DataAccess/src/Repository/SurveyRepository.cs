/*
 * Survey data access that keeps a local SQLite copy of survey permissions, hydrated surveys,
 * sub-surveys and value lists in step with the company web service. Most methods first check
 * UoW.Admins.ConnectedToNetwork; when online they append a resource path to the session's company
 * URL, send a hand-built JSON body or a GET, unwrap the deserialized reply (often through its
 * value member) and store it with the private Save helpers. When offline, or after a logged
 * failure, most readers fall back to rows already in SqlUoW. LoadHydratedSurveys reads permissions
 * from the local table, so permissions should be loaded before it runs. Sub-survey saves and the
 * rights-based deletion run on background tasks that callers do not await.
 */
namespace TelviVo.DataAccess.Repository
{
    using DataModel.TransferObjects;
    using Interfaces;
    using Model;
    using Newtonsoft.Json;
    using SQLiteAccess.Tables;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using static DataAccess.Properties.Resources;

    /// <summary>
    /// The survey repository.
    /// </summary>
    public class SurveyRepository : Repository<SurveyDTO>, ISurveyRepository
    {
        #region Public Methods

        /// <summary>
        /// Loads the user survey permission.
        /// </summary>
        /// <param name="surveyIds">The survey identifiers; all surveys when null or empty.</param>
        /// <exception cref="System.Exception">Error in GetUserModulePermissions: {response.StatusCode} - {response.ReasonPhrase}</exception>
        public void LoadUserSurveyPermission(List<int> surveyIds = null)
        {
            // When offline this method does nothing: nothing is fetched, nothing is thrown, and
            // the stored permissions stay as they are.
            if (UoW.Admins.ConnectedToNetwork())
            {
                // The endpoint path comes from the resource strings and is appended to the company
                // base URL held in the current session.
                var url = SqlUoW.Sessions.CompanyURL + string.Format(GetUserSurveyPerms);

                StringContent content = null;

                // Records that the request covered every active survey, so stored permissions for
                // surveys the server no longer returns can be removed afterwards.
                bool isForAll = false;

                // A null list and an empty list both mean all surveys, sent as an empty surveyIds
                // array.
                if (surveyIds == null || surveyIds.Count == 0)
                {
                    content = new StringContent("{\"surveyIds\": [], \"isForAdministration\": false, \"activeOnly\": true}", Encoding.UTF8, MediaTypeJson);
                    isForAll = true;
                }
                else
                {
                    // The ids are integers joined with commas, so the list 3, 7 becomes
                    // "surveyIds": [3,7] and needs no escaping.
                    content = new StringContent("{\"surveyIds\": [" + string.Join(",", surveyIds) + "], \"isForAdministration\": false, \"activeOnly\": true}", Encoding.UTF8, MediaTypeJson);
                }

                // Result blocks the calling thread until the reply arrives; a failed request
                // surfaces as an AggregateException to the caller.
                var response = GetClient().PostAsync(url, content).Result;

                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    // The reply is a wrapper whose value member holds the permission list.
                    var surveyPermissions = JsonConvert.DeserializeObject<Data>(response.Content.ReadAsStringAsync().Result).value;
                    // With isForAll set, local permissions missing from the reply are deleted, so
                    // the table mirrors the server; a filtered request only adds.
                    SaveSurveyPermission(surveyPermissions, isForAll);
                }
                else
                {
                    // Unlike the async readers below, a non-success status is thrown to the caller
                    // rather than logged.
                    throw new Exception($"Error in GetUserModulePermissions: {response.StatusCode} - {response.ReasonPhrase}");
                }
            }
        }

        /// <summary>
        /// Gets the user permission for survey.
        /// </summary>
        /// <param name="masterSurveyId">The survey identifier.</param>
        /// <returns>The Survey Permissions for a Survey</returns>
        public async Task<SurveyPermissionDTO> GetUserPermissionForSurvey(int masterSurveyId)
        {
            // Stays null when offline with no stored row, when the server returns no permission,
            // or after an error.
            SurveyPermissionDTO result = null;

            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(GetUserSurveyPerms);

                    var content = new StringContent("{\"surveyIds\": [" + masterSurveyId.ToString() + "], \"isForAdministration\": false, \"activeOnly\": true}", Encoding.UTF8, MediaTypeJson);

                    var response = await GetClient().PostAsync(url, content);

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        // The null-conditional guards against a body that deserializes to null.
                        var surveyPermissions = JsonConvert.DeserializeObject<Data>(await response.Content.ReadAsStringAsync())?.value;

                        if (surveyPermissions != null && surveyPermissions.Count > 0)
                        {
                            // Only one id was requested, so the first entry is taken as that
                            // survey's permission.
                            result = surveyPermissions.FirstOrDefault();
                            // False keeps the stored permissions of every other survey.
                            SaveSurveyPermission(surveyPermissions, false);
                        }
                    }
                }
                else
                {
                    // Offline, this reads the row saved by an earlier online call; nothing is
                    // fetched.
                    var permission = SqlUoW.SurveyPermissions.GetBySurveyId(masterSurveyId);

                    if (permission != null)
                    {
                        // Copies the stored flags into a DTO, taking SurveyId from the row's
                        // MasterSurveyId.
                        result = new SurveyPermissionDTO
                        {
                            SurveyId = permission.MasterSurveyId,
                            Complete = permission.Complete,
                            Create = permission.Create,
                            Delete = permission.Delete,
                            Read = permission.Read,
                            Update = permission.Update,
                            ModifyCompleted = permission.ModifyCompleted
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in Survey Repository method GetUserPermissionsForSurvey.", Ex = ex });
                // Errors are logged and swallowed, so callers see the same null as "no
                // permission".
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Gets the user permissions for surveys.
        /// </summary>
        /// <param name="masterSurveyIds">The master survey identifiers.</param>
        /// <returns>List of Survey Permissions for the Master Survey Ids</returns>
        public async Task<List<SurveyPermissionDTO>> GetUserPermissionsForSurveys(List<int> masterSurveyIds)
        {
            // Starts empty, so being offline with no stored rows, or a failed reply, yields an
            // empty list rather than null.
            List<SurveyPermissionDTO> surveyPermissions = new List<SurveyPermissionDTO>();

            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(GetUserSurveyPerms);

                    var content = new StringContent("{\"surveyIds\": [" + string.Join(",", masterSurveyIds) + "], \"isForAdministration\": false, \"activeOnly\": true}", Encoding.UTF8, MediaTypeJson);

                    var response = await GetClient().PostAsync(url, content);

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        // If the body deserializes to null, the returned value is null rather than
                        // an empty list.
                        surveyPermissions = JsonConvert.DeserializeObject<Data>(await response.Content.ReadAsStringAsync())?.value;

                        if (surveyPermissions != null)
                        {
                            SaveSurveyPermission(surveyPermissions, false);
                        }
                    }
                }
                else
                {
                    // Ids without a stored permission are skipped, so the result can be shorter
                    // than the input: asking for 3 and 7 with only 3 stored returns one entry.
                    foreach (var masterSurveyId in masterSurveyIds)
                    {
                        var permission = SqlUoW.SurveyPermissions.GetBySurveyId(masterSurveyId);

                        if (permission != null)
                        {
                            surveyPermissions.Add(new SurveyPermissionDTO
                            {
                                SurveyId = permission.MasterSurveyId,
                                Complete = permission.Complete,
                                Create = permission.Create,
                                Delete = permission.Delete,
                                Read = permission.Read,
                                Update = permission.Update,
                                ModifyCompleted = permission.ModifyCompleted
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in Survey Repository method GetUserPermissionsForSurveys.", Ex = ex });
                // Drops any partial results so the caller gets an empty list on failure.
                surveyPermissions.Clear();
            }

            return surveyPermissions;
        }

        /// <summary>
        /// Gets a Survey.
        /// </summary>
        /// <param name="masterSurveyId">The Master Survey Id.</param>
        /// <returns>Most Recent Survey</returns>
        public async Task<SurveyDTO> GetMostRecentPublishedHydratedSurvey(int masterSurveyId)
        {
            // Any exception here is logged and control falls through to the local copy below.
            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(GetPublishedSurveyURL, masterSurveyId);
                    var response = await GetClient().GetAsync(url);

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        // The reply carries the survey, its sub-surveys and the value lists they
                        // use.
                        var surveyHydratedDTO = JsonConvert.DeserializeObject<SurveyHydratedDTO>(await response.Content.ReadAsStringAsync());

                        if (surveyHydratedDTO.Survey != null)
                        {
                            // Each server permission becomes a local SurveyPermission tagged with
                            // the session's user group and company; UserGroupId.Value requires a
                            // group to be set in the session.
                            var surveyPermissions = new List<SurveyPermission>(surveyHydratedDTO.Survey.SurveyPermissions.Select(x => new SurveyPermission(x, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)));
                            var surveys = new List<SurveyDTO>();
                            surveys.Add(surveyHydratedDTO.Survey);
                            // SaveSurvey stores the survey only if one of these permissions has a
                            // master id matching the survey's master id, or its own id when it has
                            // no master.
                            SaveSurvey(surveys, surveyPermissions, false);
                            // Sub-surveys are saved on a background task, so they may not be
                            // stored yet when this method returns.
                            SaveSubSurvey(surveyHydratedDTO.SubSurveys, surveyPermissions);
                        }

                        if (surveyHydratedDTO.ValueLists?.Count > 0)
                        {
                            UoW.ValueLists.SaveValueList(surveyHydratedDTO.ValueLists.ToList());
                        }

                        // A successful reply without a survey returns null here, without
                        // consulting the local table.
                        return surveyHydratedDTO.Survey;
                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyRepository method GetMostRecentPublishedSurveyByMasterSurveyId.", Ex = ex });
            }

            // Reached when offline, on a non-success status, or after a logged exception.
            var surveyData = SqlUoW.Surveys.GetMostRecentPublishedSurveyByMasterSurveyId(masterSurveyId);
            // The local row keeps the whole survey as JSON in Data.
            return surveyData != null ? JsonConvert.DeserializeObject<SurveyDTO>(surveyData.Data) : null;
        }

        /// <summary>
        /// Gets the hydrated survey.
        /// </summary>
        /// <param name="surveyId">The survey identifier.</param>
        /// <returns></returns>
        public async Task<SurveyDTO> GetHydratedSurvey(int surveyId)
        {
            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    // Fully qualified because the simple name GetHydratedSurvey would bind to this
                    // method rather than the resource string.
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(DataAccess.Properties.Resources.GetHydratedSurvey, surveyId);
                    var response = await GetClient().GetAsync(url);

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        var surveyHydratedDTO = JsonConvert.DeserializeObject<SurveyHydratedDTO>(await response.Content.ReadAsStringAsync());

                        // Same save sequence as GetMostRecentPublishedHydratedSurvey, but the
                        // survey is looked up by its own id rather than by master id.
                        if (surveyHydratedDTO.Survey != null)
                        {
                            var surveyPermissions = new List<SurveyPermission>(surveyHydratedDTO.Survey.SurveyPermissions.Select(x => new SurveyPermission(x, SqlUoW.Sessions.UserGroupId.Value, SqlUoW.Sessions.CompanyId)));
                            var surveys = new List<SurveyDTO>();
                            surveys.Add(surveyHydratedDTO.Survey);
                            SaveSurvey(surveys, surveyPermissions, false);
                            SaveSubSurvey(surveyHydratedDTO.SubSurveys, surveyPermissions);

                        }

                        if (surveyHydratedDTO.ValueLists?.Count > 0)
                        {
                            UoW.ValueLists.SaveValueList(surveyHydratedDTO.ValueLists.ToList());
                        }

                        return surveyHydratedDTO.Survey;
                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in Survey Repository method GetHydratedSurvey.", Ex = ex });
            }

            // The fallback looks up this exact survey id, not the most recent version under a
            // master.
            var surveyData = SqlUoW.Surveys.GetBySurveyId(surveyId);
            return surveyData != null ? JsonConvert.DeserializeObject<SurveyDTO>(surveyData.Data) : null;
        }

        /// <summary>
        /// Gets the user survey permission.
        /// </summary>
        /// <returns>a list of User Permissions to each survey they have rights for</returns>
        public List<SurveyPermission> GetUserSurveyPermission()
        {
            // Refreshes all permissions first and deletes stale ones when online; when online, a
            // failed reply throws from here before anything is read.
            LoadUserSurveyPermission();

            // Offline, this returns whatever permissions were stored earlier.
            return SqlUoW.SurveyPermissions.GetUserSurveyPermissions();
        }

        /// <summary>
        /// Finds the survey.
        /// </summary>
        /// <param name="surveyId">The survey identifier.</param>
        /// <returns></returns>
        public SurveyDTO FindSurvey(int surveyId)
        {
            // Only the local table is checked first; with no row the method returns null and Find
            // is never tried.
            Survey survey = SqlUoW.Surveys.GetBySurveyId(surveyId);
            SurveyDTO result = null;

            if (survey != null)
            {
                // Falls back to the base repository's Find when the stored JSON deserializes to
                // null.
                result = JsonConvert.DeserializeObject<SurveyDTO>(survey.Data) ?? Find(surveyId);
            }

            return result;
        }

        /// <summary>
        /// Gets the hydrated surveys for user.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <returns></returns>
        public List<Survey> GetHydratedSurveysForUser(ModuleHydratedDTO module)
        {
            // A null module, or one with no module surveys, refreshes every permission and deletes
            // stale ones; otherwise only the module's survey ids are refreshed, without deletion.
            if (module != null && module.Module.ModuleSurveys.Count > 0)
            {
                LoadUserSurveyPermission(module.Module.ModuleSurveys.Select(x => x.SurveyId).ToList());
            }
            else
            {
                LoadUserSurveyPermission();
            }

            // The result comes from the local table, so it reflects the permissions just stored.
            return SqlUoW.Surveys.GetHydratedSurveysForUser(module);
        }

        /// <summary>
        /// Downloads the hydrated surveys.
        /// </summary>
        public void LoadHydratedSurveys()
        {
            // Stays empty unless the final hydration request succeeds.
            SurveysHydratedDTO surveyHydratedDtos = new SurveysHydratedDTO();

            // collect the master survey ids
            var masterSurveyIds = new List<int>();

            // get all modules
            var modules = SqlUoW.Modules.GetAllForUser();
            // Permissions are read from the local table, so the set of surveys downloaded depends
            // on an earlier permission load.
            var surveyPermissions = SqlUoW.SurveyPermissions.GetUserSurveyPermissions();
            // Bookmarked module content ids are sent with the survey-id request below.
            var bookmarks = SqlUoW.Bookmarks.GetBookmarksForUser().Select(x => x.ModuleContentId).ToList();

            foreach (var module in modules)
            {
                // get surveys for each module
                var moduleHydratedDTO = JsonConvert.DeserializeObject<ModuleHydratedDTO>(module.Data);
                // Keeps module survey ids that appear as a non-zero master id among the stored
                // permissions: module surveys 3, 5 and 9 with permission masters 3 and 9 give 3
                // and 9.
                var userMasterSurveys = moduleHydratedDTO.Module.ModuleSurveys.Where(m => surveyPermissions.Where(x => x.MasterSurveyId != default(int)).Select(x => x.MasterSurveyId).Distinct().Contains(m.SurveyId)).Select(x => x.SurveyId).ToList();
                if (userMasterSurveys.Count > 0)
                {
                    masterSurveyIds.AddRange(userMasterSurveys);
                }
            }

            // Assessment master ids are added without the permission filter; duplicates are
            // removed with Distinct when the ids are sent.
            masterSurveyIds.AddRange(SqlUoW.AssessmentSurveys.GetMasterSurveyIds());

            if (UoW.Admins.ConnectedToNetwork())
            {
                // recheck which master surveys are still active
                var url = SqlUoW.Sessions.CompanyURL + GetActiveMasterSurveyIdsURL;
                // Stays null if the activity check fails, and the next request then falls back to
                // every collected id.
                List<int> surveysThaArestillActive = null;

                try
                {
                    var content = new StringContent("{\"masterSurveyIds\": [" + string.Join(",", masterSurveyIds.Distinct()) + "]}", Encoding.UTF8, MediaTypeJson);
                    // Blocking call; an exception from it is caught below, logged and rethrown.
                    var response = GetClient().PostAsync(url, content).Result;

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        surveysThaArestillActive = JsonConvert.DeserializeObject<MasterSurveyData>(response.Content.ReadAsStringAsync().Result).value;
                    }

                    // hydrate the active masters surveys
                    url = SqlUoW.Sessions.CompanyURL + GetSurveyIdsURL;
                    // Sends either the server's active list or all distinct collected ids,
                    // together with the bookmarked content ids.
                    content = new StringContent("{\"masterSurveyIds\": [" + string.Join(",", surveysThaArestillActive ?? masterSurveyIds.Distinct()) + "], \"moduleContentIds\": [" + string.Join(",", bookmarks) + "]}", Encoding.UTF8, MediaTypeJson);
                    response = GetClient().PostAsync(url, content).Result;

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        // The server resolves master ids and bookmarks into the concrete survey
                        // ids to hydrate.
                        var ids = JsonConvert.DeserializeObject<GetSurveyIdsResults>(response.Content.ReadAsStringAsync().Result).value;

                        // With no ids nothing further is fetched, but stale surveys are still
                        // deleted below.
                        if (ids.Count > 0)
                        {
                            // This body has no activeOnly flag, unlike the permission requests.
                            content = new StringContent("{\"surveyIds\": [" + string.Join(",", ids.Distinct()) + "], \"isForAdministration\": false }", Encoding.UTF8, MediaTypeJson);
                            url = SqlUoW.Sessions.CompanyURL + GetHydratedSurveys;
                            response = GetClient().PostAsync(url, content).Result;

                            if (response.IsSuccessStatusCode && response.Content != null)
                            {
                                surveyHydratedDtos = JsonConvert.DeserializeObject<SurveysHydratedDTO>(response.Content.ReadAsStringAsync().Result);
                                // Surveys are joined with the stored permissions, so any survey
                                // without a matching master id is not saved.
                                SaveSurvey(surveyHydratedDtos.Surveys, surveyPermissions);
                                // Value lists are saved before sub-surveys; this line requires
                                // ValueLists to be non-null in the reply.
                                UoW.ValueLists.SaveValueList(surveyHydratedDtos.ValueLists.ToList());
                                SaveSubSurvey(surveyHydratedDtos.SubSurveys, surveyPermissions);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogDTO log = new LogDTO { Message = "Error in LoadHydratedSurveys Save Survey", Ex = ex };
                    UoW.Logs.LogMessage(log);
                    // Rethrown after logging, so the deletion step below does not run.
                    throw;
                }
            }
            else
            {
                // Offline this throws at once; nothing is saved or deleted.
                throw new Exception("No Network Connection");
            }

            // Delete surveys that the user has no rights to
            DeleteSurveysWithNoUserRights();
        }

        /// <summary>
        /// Gets the master survey ids of editted surveys that are not published.
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns>List of Survey Display DTOs</returns>
        public async Task<List<MobileSurveyDisplayDTO>> GetModifiedAndNotPublishedMasterSurveys(int moduleId)
        {
            // Remains empty when offline, on a non-success status or after an error.
            List<MobileSurveyDisplayDTO> results = new List<MobileSurveyDisplayDTO>();

            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(GetModifiedAndNotPublishedMasterSurveysURL, moduleId);

                    var response = await GetClient().GetAsync(url);

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        // The display DTOs come from the value member of the reply wrapper.
                        results = JsonConvert.DeserializeObject<ModifiedMasterSurveyData>(await response.Content.ReadAsStringAsync()).value;
                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyRepository:GetModifiedAndNotPublishedMasterSurveys", Ex = ex });
            }

            return results;
        }

        /// <summary>
        /// Gets the master survey ids for a module content
        /// </summary>
        /// <param name="moduleContentId">The module content id.</param>
        /// <returns>List of master survey ids</returns>
        public List<int> GetMasterSurveyIdsForModuleContentId(int moduleContentId)
        {
            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var url = SqlUoW.Sessions.CompanyURL + string.Format(GetMasterSurveyIdsForModuleContentIdURL, moduleContentId);

                    // Blocks the calling thread on both the request and the body read.
                    var response = GetClient().GetAsync(url).Result;

                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        return JsonConvert.DeserializeObject<MasterSurveyIds>(response.Content.ReadAsStringAsync().Result).value;
                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyRepository:GetModifiedAndNotPublishedMasterSurveys", Ex = ex });
            }

            // An empty list covers being offline, a non-success status and a logged exception
            // alike.
            return new List<int>();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Saves the user survey permission.
        /// </summary>
        /// <param name="permissions">The survey permissions.</param>
        /// <param name="deletePermissions">if set to <c>true</c> [delete permissions not in the list].</param>
        private void SaveSurveyPermission(List<SurveyPermissionDTO> permissions, bool deletePermissions)
        {
            // All received permissions are passed to the local table before any deletion.
            SqlUoW.SurveyPermissions.AddSurveyPermissions(permissions);

            if (deletePermissions)
            {
                // Delete permissions not in the list
                SqlUoW.SurveyPermissions.DeletePermissionNotInListOfSurveys(permissions.Select(x => x.SurveyId).ToList());
            }
        }

        /// <summary>
        /// Saves the survey.
        /// </summary>
        /// <param name="surveys">The surveys.</param>
        /// <param name="surveyPermissions">The survey permissions.</param>
        /// <param name="isSubSurvey">if set to <c>true</c> [is sub survey].</param>
        private void SaveSurvey(List<SurveyDTO> surveys, List<SurveyPermission> surveyPermissions, bool isSubSurvey = false)
        {
            List<SurveyDTO> surveyToSave;

            if (!isSubSurvey)
            {
                // Inner join on the survey's MasterSurveyId, or its SurveyId when that is null,
                // against each permission's MasterSurveyId; unmatched surveys are dropped, and a
                // survey matching two permissions yields two entries.
                surveyToSave = surveys.Join(surveyPermissions, s => s.MasterSurveyId ?? s.SurveyId, p => p.MasterSurveyId, (s, p) => new SurveyDTO(s, p.GetSurveyPermissionDTO())).ToList();
            }
            else
            {
                // Sub-surveys are stored as given, with no permission filter.
                surveyToSave = surveys;
            }

            SqlUoW.Surveys.AddSurveys(surveyToSave, isSubSurvey);
        }

        /// <summary>
        /// Saves the sub survey.
        /// </summary>
        /// <param name="surveyHydratedDtos">The sub survey hydrated dt os.</param>
        /// <param name="surveyPermissions">The survey permissions.</param>
        private void SaveSubSurvey(IList<SubSurveyDTO> surveyHydratedDtos, List<SurveyPermission> surveyPermissions)
        {
            if (surveyHydratedDtos != null && surveyHydratedDtos.Count > 0)
            {
                var surveys = new List<SurveyDTO>();

                foreach (var surveyHydratedDtosItem in surveyHydratedDtos)
                {
                    // Each sub-survey is wrapped in a SurveyDTO so it can go through SaveSurvey.
                    surveys.Add(new SurveyDTO(surveyHydratedDtosItem));
                }

                // Not awaited: the caller continues before the save finishes, and an exception
                // inside is not seen by the caller.
                Task.Run(() =>
                {
                    SaveSurvey(surveys, surveyPermissions, true);
                });
            }
        }

        /// <summary>
        /// Deletes the surveys with no user rights.
        /// </summary>
        private void DeleteSurveysWithNoUserRights()
        {
            // Fire-and-forget; LoadHydratedSurveys returns before the deletion finishes.
            Task.Run(() =>
            {
                SqlUoW.Surveys.DeleteSurveysWithNoUserRights();
            });
        }

        #endregion Private Methods
    }
}
