/*
 * Keeps module data in step between the company server and the local SQLite store, where each
 * module row holds a ModuleHydratedDTO as JSON in its Data field. Reads first refresh user
 * permissions, then return local rows. Loads post or get module ids to the server, keep only
 * active modules, save them, and then save the value lists that came with them. Single-module
 * reads fall back to the local copy when the server yields nothing. Permission loading makes two
 * calls in sequence: first for the user's primary modules, then for permissions on those module
 * ids.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviVo.DataAccess.Properties;

namespace TelviVo.DataAccess.Repository
{
    public partial class ModuleRepository
    {
        /// <summary>
        /// A failed permission refresh is logged and not rethrown, so the local read below still
        /// runs. With no arguments the refresh passes a null list, so stale permissions are pruned.
        /// </summary>
        public List<ModuleHydratedDTO> GetModulesForUser()

        {
            try
            {
                UoW.Modules.LoadUserModulePermissions();
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in ModuleRepository:LoadUserModulePermissions method.", Ex = ex });
            }

            try
            {
                // One row whose Data fails to deserialize aborts the whole query, and the method
                // then returns an empty list instead of a partial one.
                return SqlUoW.Modules.GetAllForUser().Select(m => JsonConvert.DeserializeObject<ModuleHydratedDTO>(m.Data)).ToList();
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in ModuleRepository:GetModulesForUser method.", Ex = ex });
            }
            return new List<ModuleHydratedDTO>();

        }

        #region Hydrated Modules

        /// <summary>
        /// Sends only the Module part of each row flagged for upload. The flag is cleared row by
        /// row, so if one update throws, earlier rows stay cleared and later ones keep their flag
        /// for the next run.
        /// </summary>
        public void UploadHydratedModules()

        {
            var modules = SqlUoW.Modules.GetForUpload<SQLiteAccess.Tables.Module>();
            foreach (var module in modules)
            {
                var hModule = JsonConvert.DeserializeObject<ModuleHydratedDTO>(module.Data);
                UoW.Modules.Update(hModule.Module);
                module.DoSync = false;
                SqlUoW.Modules.Update(module);
            }
        }

        public List<ModuleHydratedDTO> LoadHydratedModules(List<int> ids)
        {
            var modules = new List<ModuleHydratedDTO>();
            if (UoW.Admins.ConnectedToNetwork())
            {
                string url = SqlUoW.Sessions.CompanyURL + Resources.GetHydratedModulePost;
                // The body is built by joining strings; for ids 3 and 7 it reads {"moduleIds":
                // [3,7], "isForAdministration":false }, and an empty list gives [].
                var content = new StringContent("{\"moduleIds\": [" + String.Join(",", ids) + "], \"isForAdministration\":false }", Encoding.UTF8, Resources.MediaTypeJson);

                // Blocks on the request with .Result; a response that is not successful leaves the
                // list empty and raises no error.
                var response = GetClient().PostAsync(url, content).Result;
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    try
                    {
                        var moduleDTOs = JsonConvert.DeserializeObject<HydratedModuleDTO>(response.Content.ReadAsStringAsync().Result);

                        // Keeps a module only if it is active, has status Active and has at least
                        // one survey.
                        modules = moduleDTOs.HydratedModules.Where(x=>x.Module.IsActive && x.Module.ModuleStatusTypeId == (int)DataModel.Enum.ModuleStatusTypes.Active && x.Module.ModuleSurveys.Any()).ToList<ModuleHydratedDTO>();
                        SaveModules(modules);
                        UoW.ValueLists.SaveValueList(moduleDTOs.HydratedValueLists);
                    }
                    catch (Exception ex)
                    {
                        UoW.Logs.LogMessage(new LogDTO { Message = "Exception in Module Repository method LoadHydratedModules. URL: "+url, Ex = ex });
                        // The exception is rethrown after logging, so callers such as
                        // GetHydratedModules see it.
                        throw;
                    }
                }
            }
            else
            {
                throw new Exception("No Network Connection");
            }
            return modules;
        }

        public List<ModuleHydratedDTO> GetHydratedModules(List<int> moduleIds)
        {
            var modules = new List<ModuleHydratedDTO>();
            // A null or empty id list returns an empty list without touching the network.
            if (moduleIds != null && moduleIds.Count > 0)
            {
                modules = LoadHydratedModules(moduleIds);
                // Reached only when the server call succeeded but returned nothing, because being
                // offline or a parse failure throws out of LoadHydratedModules before this check.
                if (modules == null || modules.Count == 0)
                {
                    modules = SqlUoW.Modules.GetHydratedModules(moduleIds);
                }
            }
            return modules;
        }

        /// <summary>
        /// Server errors are logged and swallowed here. The returned module is picked before
        /// filtering, so it may be inactive, while only active ones are saved, without the survey
        /// check LoadHydratedModules makes.
        /// </summary>
        public async Task<ModuleHydratedDTO> GetHydratedModule(int moduleId)
        {
            ModuleHydratedDTO hydratedModule = null;
            try
            {
                if (moduleId > 0 && UoW.Admins.ConnectedToNetwork())
                {
                    string url = SqlUoW.Sessions.CompanyURL + String.Format(Resources.GetHydratedModuleURL, moduleId);
                    var response = await GetClient().GetAsync(url);
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        var moduleDTOs = JsonConvert.DeserializeObject<HydratedModuleDTO>(await response.Content.ReadAsStringAsync());
                        if (moduleDTOs != null)
                        {
                            hydratedModule = moduleDTOs.HydratedModules.FirstOrDefault(x => x.Module.ModuleId == moduleId);
                            SaveModules(moduleDTOs.HydratedModules.Where(x => x.Module.IsActive && x.Module.ModuleStatusTypeId == (int)DataModel.Enum.ModuleStatusTypes.Active).ToList<ModuleHydratedDTO>());
                            UoW.ValueLists.SaveValueList(moduleDTOs.HydratedValueLists);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in ModuleRepository method GetHydratedModule.", Ex = ex });
            }
            // Falls back to the local row first, then to LoadHydratedModules. That last call
            // throws when offline and is not caught here.
            if (hydratedModule == null && moduleId > 0)
            {
                hydratedModule = SqlUoW.Modules.GetHydratedModule(moduleId);
                if (hydratedModule == null)
                {
                    var ids = new List<int>();
                    ids.Add(moduleId);
                    hydratedModule = LoadHydratedModules(ids).FirstOrDefault();
                }
            }
            return hydratedModule;
        }
        #endregion

        #region User Permissions

        /// <summary>
        /// moduleIds is used only to choose whether to prune: null or empty prunes permissions for
        /// modules missing from the result, any ids keep them.
        /// </summary>
        public void LoadUserModulePermissions(List<int> moduleIds = null)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                string url = SqlUoW.Sessions.CompanyURL + Resources.GetPrimaryModuleForUserURL;
                var response = GetClient().GetAsync(url).Result;
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var primaryModuleResult = JsonConvert.DeserializeObject<ModuleResult>(response.Content.ReadAsStringAsync().Result);
                    var modules = primaryModuleResult.value;
                    // When the user has no primary modules, nothing is saved or pruned and no
                    // error is raised.
                    if (modules.Count > 0)
                    {
                        url = SqlUoW.Sessions.CompanyURL + String.Format(Resources.GetModulePermissionsURL);
                        var content = new StringContent("{\"moduleIds\": [" + String.Join(",", modules.Select(x => x.ModuleId).ToList()) + "] }", Encoding.UTF8, Resources.MediaTypeJson);
                        // This second request goes through StaticClient, not GetClient, and a
                        // failure here throws with the status code and reason.
                        response = StaticClient.PostAsync(url, content).Result;
                        if (response.IsSuccessStatusCode && response.Content != null)
                        {
                            var modulePremissionResults = JsonConvert.DeserializeObject<ModulePermissionResults>(response.Content.ReadAsStringAsync().Result);
                            var permissions = modulePremissionResults.value;
                            SaveModulePermission(permissions, moduleIds == null || moduleIds.Count == 0);
                        }
                        else
                        {
                            throw new Exception("Error in GetUserModulePermissions: " + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                        }

                    }
                }
            }
            else
            {
                throw new Exception("No Network Connection");
            }

        }

        public List<SQLiteAccess.Tables.ModulePermission> GetUserModulePermissions()
        {
            // Exceptions from the refresh, including the offline case, reach the caller.
            LoadUserModulePermissions();
            return SqlUoW.ModulePermissions.GetAll<SQLiteAccess.Tables.ModulePermission>();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// New permissions are added before the prune, so the prune works on the merged set.
        /// </summary>
        private void SaveModulePermission(List<ModulePermissionDTO> permissions, bool deletePermissions)
        {
            SqlUoW.ModulePermissions.AddModulePermissions(permissions);
            if (deletePermissions)
            {
                // Each module id is passed once, e.g. permissions for modules 4, 4 and 9 give [4,
                // 9].
                SqlUoW.ModulePermissions.DeletePermissionNotInListOfModules(permissions.Select(x => x.ModuleId).Distinct().ToList());
            }
        }

        private void SaveModules(List<ModuleHydratedDTO> modules)
        {
            SqlUoW.Modules.SaveModules(modules, false);
            // Pruning modules without user rights runs only when more than one module was saved,
            // so a single-module save never deletes others.
            if (modules.Count > 1)
            {
                SqlUoW.Modules.DeleteModulesWithNoUserRights();
            }
        }

        #endregion
    }
}
