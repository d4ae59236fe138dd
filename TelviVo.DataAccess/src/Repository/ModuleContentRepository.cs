/*
 * Fetches module content from a remote service when UoW.Admins.ConnectedToNetwork reports a
 * connection, and keeps copies in a local store reached through SqlUoW. Every remote call targets
 * the session's company URL plus a path from Resources, and the JSON reply is deserialized into
 * hydrated content DTOs. To find relationships, each item's module is read from the local store,
 * one related-content search runs per linked module, and the resulting link records are gathered.
 * The load and cache methods then store those related items one or two tiers deep and save the
 * link records. Most HTTP calls block on .Result, including inside the async methods.
 */
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Repository
{

    public class ModuleContentRepository : Repository<ModuleContent>, IModuleContentRepository
    {


        /// <summary>
        /// Created on first read of ModuleContentIds. LoadModuleContent appends every non-empty
        /// batch to it, duplicates included, and nothing here clears it.
        /// </summary>
        private List<int> _moduleContentIds;
        public List<int> ModuleContentIds
        {
            get
            {
                if (_moduleContentIds == null)
                {
                    _moduleContentIds = new List<int>();
                }
                return _moduleContentIds;
            }

        }

        /// <summary>
        /// Returns an empty list when offline and throws on a non-success status. A null reply or a
        /// null results collection also becomes an empty list.
        /// </summary>
        public async Task<List<ModuleContentFullDTO>> SearchModuleContent(ModuleContentSearchRequest request)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                var requestURL = SqlUoW.Sessions.CompanyURL + Resources.SearchModuleContentURL;
                var body = JsonConvert.SerializeObject(request);
                var response = GetClient().PostAsync(requestURL, new StringContent(body, Encoding.UTF8, Resources.MediaTypeJson)).Result;
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    return JsonConvert.DeserializeObject<ModuleContentSearchResult>(await response.Content.ReadAsStringAsync())?.SearchResultsCollection?.ToList() ?? new List<ModuleContentFullDTO>();
                }
                else
                {
                    throw new Exception("Error in SearchModuleContent: " + response.StatusCode.ToString() + " - " + response.ReasonPhrase);

                }
            }
            return new List<ModuleContentFullDTO>();
        }

        /// <summary>
        /// Searches only the local attribute index and makes no network call. It returns an empty
        /// list unless a positive module id and a non-blank search string are both found.
        /// </summary>
        public List<ModuleContentHydratedDTO> SearchCachedModuleContent(ModuleContentSearchRequest request)
        {
            var moduleId = request.Filter.ModuleId.HasValue ? request.Filter.ModuleId.Value : 0;
            // The search text comes from the first value of the first condition of the first
            // nested filter. If that is missing or its String is null, it falls back to the first
            // non-null String among the top-level conditions' values.
            var strSearch = request.Filter.Filters.FirstOrDefault()?.Conditions?.FirstOrDefault()?.ConditionValues.FirstOrDefault()?.String ?? request.Filter.Conditions.SelectMany(x => x.ConditionValues).Where(x => x.String != null).FirstOrDefault()?.String ?? null;
            if (moduleId > 0 && !string.IsNullOrWhiteSpace(strSearch))
            {
                // Page is one-based in the request and zero-based in the local search, so Page 1
                // becomes 0. Page and PageSize must both have values, or .Value throws.
                List<int> moduleContentIds = SqlUoW.ModuleAttributeSearchs.Search(moduleId, strSearch, request.Page.Value - 1, request.PageSize.Value);
                return SqlUoW.ModuleContents.GetByModuleContentIds(moduleContentIds);
            }
            return new List<ModuleContentHydratedDTO>();
        }

        /// <summary>
        /// Uses server data when online and the call succeeds. It falls back to the local copy when
        /// the status is not a success or when offline.
        /// </summary>
        public List<ModuleContentHydratedDTO> GetModuleContents(List<int> moduleContentIds)
        {
            List<ModuleContentHydratedDTO> results =new List<ModuleContentHydratedDTO>();
            if (UoW.Admins.ConnectedToNetwork())
            {
                var path = SqlUoW.Sessions.CompanyURL + Resources.GetHydratedModuleContentPostURL;
                // The JSON body is built by joining the ids, so [3, 7] becomes
                // {"moduleContentIds": [3,7] }.
                var Body = new StringContent("{\"moduleContentIds\": [" + string.Join(",", moduleContentIds.ToArray()) + "] }", Encoding.UTF8, Resources.MediaTypeJson);
                var response = GetClient().PostAsync(path, Body).Result;
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var content = response.Content.ReadAsStringAsync().Result;
                    results = JsonConvert.DeserializeObject<ModuleContentHydratedResult>(content).value;
                    // The cache write runs on a background task that is not awaited, so the caller
                    // gets results before they are stored locally.
                    Task.Run(() =>
                    {
                        SqlUoW.ModuleContents.AddModuleContents(results);
                    });
                }
                else
                {
                    results = SqlUoW.ModuleContents.GetByModuleContentIds(moduleContentIds);
                }
            }
            else
            {
                results = SqlUoW.ModuleContents.GetByModuleContentIds(moduleContentIds);
            }
            return results;

        }

        /// <summary>
        /// An empty list does nothing at all. Otherwise the ids are recorded before the connection
        /// check, so they are kept even when offline.
        /// </summary>
        public void LoadModuleContent(List<int> moduleContentIds, bool doRelated = true)
        {
            if (moduleContentIds.Any())
            {
                ModuleContentIds.AddRange(moduleContentIds);
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var path = SqlUoW.Sessions.CompanyURL + Resources.GetHydratedModuleContentPostURL;
                    var Body = new StringContent("{\"moduleContentIds\": [" + string.Join(",", moduleContentIds.ToArray()) + "] }", Encoding.UTF8, Resources.MediaTypeJson);
                    var response = GetClient().PostAsync(path, Body).Result;
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        List<ModuleContentHydratedDTO> content = JsonConvert.DeserializeObject<ModuleContentHydratedResult>(response.Content.ReadAsStringAsync().Result).value;
                        // Passing level 0 lets SaveModuleContent expand relationships. Passing 100
                        // is already past its limit of 2, so only the given items are stored.
                        SaveModuleContent(content, doRelated ? 0 : 100);
                    }
                    else
                    {
                        // A failed call is logged with the response body and the reason phrase,
                        // and is not rethrown.
                        var body = response.Content.ReadAsStringAsync().Result;
                        var ex = new Exception(response.ReasonPhrase);
                        UoW.Logs.LogMessage(new LogDTO() { Message = body, Ex = ex});

                    }
                }
            }
        }

        /// <summary>
        /// Unlike LoadModuleContent, this overload throws when offline and also throws after
        /// logging a failed response. The ids go into the URL as a comma-separated list through the
        /// resource format string.
        /// </summary>
        public void CacheModuleContent(List<int> moduleContentIds, bool isCached = false, bool doRelated = true)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                var path = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetHydratedModuleContentURL, string.Join(",", moduleContentIds.ToArray()));

                var response = GetClient().GetAsync(path).Result;
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    var hydratedContent = JsonConvert.DeserializeObject<ModuleContentHydratedResult>(response.Content.ReadAsStringAsync().Result).value;
                    SqlUoW.ModuleContents.AddModuleContents(hydratedContent, isCached);
                    if (doRelated)
                    {
                        // Relationships for all fetched items are built concurrently, and the
                        // method blocks until all have finished. Null entries are skipped.
                        var lstRelated = (Task.WhenAll(hydratedContent.Select(x => BuildRelationShip(x)).ToArray())).Result;
                        var related = new List<ModuleModuleRelatedModuleContentDTO>();
                        foreach (var item in lstRelated)
                        {
                            if (item != null)
                            {
                                related.AddRange(item);
                            }
                        }
                        // The argument is a list of hydrated DTOs, so this calls the overload
                        // below, not this one. With doRelated false, that overload only stores the
                        // related items, with no network call and no further tiers. The link
                        // records are saved after the related content is stored.
                        CacheModuleContent(related.SelectMany(x => x.RelatedModuleContents).ToList(), isCached, false);
                        SqlUoW.ModuleContents.SaveRelationShips(related);
                    }
                }
                else
                {
                    var body = response.Content.ReadAsStringAsync().Result;
                    var ex = new Exception(response.ReasonPhrase + " - " + body);
                    UoW.Logs.LogMessage(new LogDTO() { Message = body, Ex = ex});
                    throw ex;
                }
            }
            else
            {
                throw new Exception("No Network Connection unable to load data");
            }

        }

        /// <summary>
        /// Works from content already in hand, so it needs no connection. An empty list returns at
        /// once, which also ends the one-tier recursion when there are no related items.
        /// </summary>
        public void CacheModuleContent(List<ModuleContentHydratedDTO> hydratedContent, bool isCached = false, bool doRelated = true)
        {
            if (hydratedContent.Count > 0)
            {
                SqlUoW.ModuleContents.AddModuleContents(hydratedContent, isCached);
                if (doRelated)
                {
                    var lstRelated = (Task.WhenAll(hydratedContent.Select(x => BuildRelationShip(x)).ToArray())).Result;
                    var related = new List<ModuleModuleRelatedModuleContentDTO>();
                    foreach (var item in lstRelated)
                    {
                        if (item != null)
                        {
                            related.AddRange(item);
                        }

                    }
                    CacheModuleContent(related.SelectMany(x => x.RelatedModuleContents).ToList(), isCached, false);
                    SqlUoW.ModuleContents.SaveRelationShips(related);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when either argument is null. Otherwise the lookup is delegated
        /// to the local store.
        /// </summary>
        public string GetPrimaryModuleAttributeContentValue(ModuleHydratedDTO module, ModuleContentHydratedDTO content)
        {
            if (module != null && content != null)
            {
                return SqlUoW.Admins.GetPrimaryModuleAttributeContentValue(module, content);
            }
            return "";
        }

        /// <summary>
        /// Stores the batch synchronously. Below level 2 it then builds relationships on a
        /// background task that is not awaited and recurses with level + 1. Starting from 0, the
        /// given items and two tiers of related items get expanded. The third tier is stored but
        /// not expanded further.
        /// </summary>
        private void SaveModuleContent(List<ModuleContentHydratedDTO> moduleContents, int currentLevel)
        {

            var related = new List<ModuleModuleRelatedModuleContentDTO>();
            SqlUoW.ModuleContents.AddModuleContents(moduleContents);
            if (currentLevel < 2)
            {
                Task.Run(() =>
                {
                    // BuildRelationShip always returns a list, possibly empty, so each result can
                    // be added without a null check.
                    foreach (var item in (Task.WhenAll(moduleContents.Select(x => BuildRelationShip(x)).ToArray())).Result)
                    {
                        related.AddRange(item);
                    }

                    SaveModuleContent(related.SelectMany(x => x.RelatedModuleContents).ToList(), currentLevel + 1);
                    SqlUoW.ModuleContents.SaveRelationShips(related);
                });
            }
        }

        /// <summary>
        /// Does nothing when offline. A success response body is ignored, and a failure is logged
        /// and then thrown.
        /// </summary>
        public void AddRecentLocation(int moduleContentId)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                var requestURL = SqlUoW.Sessions.CompanyURL + string.Format(Resources.AddRecentLocationURL, moduleContentId);
                var response = GetClient().GetAsync(requestURL).Result;
                if (!response.IsSuccessStatusCode)
                {
                    var body = response.Content.ReadAsStringAsync().Result;
                    var ex = new Exception(response.ReasonPhrase + " - " + body);
                    UoW.Logs.LogMessage(new LogDTO() { Message = body, Ex = ex });
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Same request as SearchModuleContent, but it returns the whole result object. When
        /// offline it returns null instead of an empty list, and
        /// GetRelatedModuleContentSearchResults treats that null as no results.
        /// </summary>
        private async Task<ModuleContentSearchResult> RelatedSearchModuleContent(ModuleContentSearchRequest request)
        {
            if (UoW.Admins.ConnectedToNetwork())
            {
                var requestURL = SqlUoW.Sessions.CompanyURL + Resources.SearchModuleContentURL;
                var body = JsonConvert.SerializeObject(request);
                var response = GetClient().PostAsync(requestURL, new StringContent(body, Encoding.UTF8, Resources.MediaTypeJson)).Result;
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    return JsonConvert.DeserializeObject<ModuleContentSearchResult>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    throw new Exception("Error in RelatedSearchModuleContent: " + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                }
            }
            else
            {
                return null;
            }
        }

        private ModuleContentSearchRequest BuildRelatedModuleContentSearchRequest(ModuleHydratedDTO module, int moduleContentId, ModuleModuleDTO moduleModule)
        {
            var result = new ModuleContentSearchRequest();

            // Picks the side of the link that is not the given module. With Left 5 and Right 9,
            // module 5 yields 9 and module 9 yields 5. If the module is on neither side, the left
            // side is taken.
            var relatedModuleId = moduleModule.LeftModuleId == module.Module.ModuleId ? moduleModule.RightModuleId : moduleModule.LeftModuleId;

            // The local module copy is tried first. Only if it is null are the hydrated modules
            // fetched through UoW.Modules.
            var relatedModule = SqlUoW.Modules.GetHydratedModule(relatedModuleId) ?? UoW.Modules.GetHydratedModules(new List<int> { relatedModuleId }).FirstOrDefault(x => x.Module.ModuleId == relatedModuleId);

            result.SortDescending = false;
            result.Page = 1;
            // A single page of up to 10000 rows is requested, so all related items are expected in
            // one call.
            result.PageSize = 10000;
            result.Filter = new FilterDTO();

            result.DisplayFields = relatedModule.Module.ModuleAttributes.Select(x => new DisplayFieldDTO() { ModuleAttributeId = x.ModuleAttributeId }).ToList();
            result.SortAttributes = new List<SortAttributeDTO>();
            // Sorts by the source module's primary attribute, or by attribute id 0 when it has
            // none, even though the results come from the related module.
            result.SortAttributes.Add(new SortAttributeDTO() { ModuleAttributeId = module.Module.ModuleAttributes.Where(x => x.IsPrimaryAttribute)?.FirstOrDefault()?.ModuleAttributeId ?? 0 });

            result.Filter.LogicalOperatorId = (int)DataModel.Enum.LogicalOperator.Or;
            result.Filter.ModuleId = moduleModule.LeftModuleId == module.Module.ModuleId ? moduleModule.RightModuleId : moduleModule.LeftModuleId;
            var cond = new ConditionDTO();
            cond.ConditionTypeId = (int)DataModel.Enum.ConditionType.RelatedModuleContentCondition;
            cond.ConditionValueTypeId = (int)DataModel.Enum.ConditionValueType.Value;
            // The condition matches content related to moduleContentId through this specific link,
            // identified by its ModuleModuleId.
            cond.OperatorId = (int)DataModel.Enum.Operator.Any;
            var condValue = new ConditionValueDTO();
            condValue.Int = moduleContentId;
            cond.ConditionValues.Add(condValue);
            cond.RelatedModuleContentConditions.Add(new RelatedModuleContentConditionDTO() { ModuleModuleId = moduleModule.ModuleModuleId });
            result.Filter.Conditions.Add(cond);
            return result;
        }

        /// <summary>
        /// Exceptions are logged rather than thrown. The method then returns what was gathered,
        /// which is an empty list if the failure came before the results were collected.
        /// </summary>
        private async Task<List<ModuleModuleRelatedModuleContentDTO>> BuildRelationShip(ModuleContentHydratedDTO moduleContent)
        {

            var related = new List<ModuleModuleRelatedModuleContentDTO>();
            try
            {
                var sqlmoduleModule = SqlUoW.Modules.GetById<SQLiteAccess.Tables.Module>(moduleContent.ModuleId);
                if (sqlmoduleModule != null)
                {
                    // The module definition is stored as JSON in the row's Data column and is
                    // deserialized here.
                    var module = JsonConvert.DeserializeObject<ModuleHydratedDTO>(sqlmoduleModule.Data);
                    var childrenModules = new List<ModuleModuleDTO>();
                    // Links of the Attribute type are excluded. This first filter keeps links
                    // where the module is not on the left. The second keeps links where it is not
                    // on the right. A link with the module on one side therefore appears once, and
                    // a link with both sides equal to the module appears in neither.
                    childrenModules.AddRange(module.ModuleModulesChildren.Where(x => x.LeftModuleId != module.Module.ModuleId && !(x.ModuleModuleTypeId == (int)ModuleRelationType.Attribute)));
                    childrenModules.AddRange(module.ModuleModulesChildren.Where(x => x.RightModuleId != module.Module.ModuleId && !(x.ModuleModuleTypeId == (int)ModuleRelationType.Attribute)));

                    var tasks = childrenModules.Select(x => GetRelatedModuleContentSearchResults(module, moduleContent.ModuleContentId, x)).Where(x => x != null).ToArray();
                    // All link searches run concurrently. Links with no matches or a failed search
                    // yield null, and those are removed on return.
                    var results = (await Task.WhenAll(tasks));
                    related = new List<ModuleModuleRelatedModuleContentDTO>(results);

                }

            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO() { Ex = ex , Message = "Exception in ModuleContentRepository:BuildRelationship method."});
            }
            return related.Where(x => x != null).ToList();
        }

        /// <summary>
        /// Returns null when offline, when the search finds nothing, or after logging any
        /// exception, including one from a null results collection.
        /// </summary>
        private async Task<ModuleModuleRelatedModuleContentDTO> GetRelatedModuleContentSearchResults(ModuleHydratedDTO module, int moduleContentId, ModuleModuleDTO moduleModule)
        {
            try
            {
                var request = BuildRelatedModuleContentSearchRequest(module, moduleContentId, moduleModule);

                var results = await RelatedSearchModuleContent(request);

                if (results != null && results.SearchResultsCollection.Count > 0)
                {
                    return new ModuleModuleRelatedModuleContentDTO()
                    {
                        ModuleContentId = moduleContentId,
                        ModuleModuleId = moduleModule.ModuleModuleId,
                        RelatedModuleContents = results.SearchResultsCollection.ToList<ModuleContentHydratedDTO>()

                    };

                }

            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO() { Ex = ex, Message = "Exception in ModuleContentRepository:GetRelatedModuleContentSearchResults method." });
            }
            return null;
        }
    }
}
