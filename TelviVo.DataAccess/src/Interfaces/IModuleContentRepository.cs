/*
 * Extends the generic ModuleContent repository with server and cached search, loading and caching
 * content by id list or by hydrated DTOs, batch retrieval, primary attribute value lookup, and
 * recent-location tracking.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IModuleContentRepository : IRepository<ModuleContent>
    {
        /// <summary>
        /// Server search is asynchronous and returns full DTOs, while cached search returns
        /// hydrated DTOs synchronously.
        /// </summary>
        Task<List<ModuleContentFullDTO>> SearchModuleContent(ModuleContentSearchRequest request);
        List<ModuleContentHydratedDTO> SearchCachedModuleContent(ModuleContentSearchRequest request);

        void LoadModuleContent(List<int> moduleContentIds, bool doRelated = true);
        /// <summary>
        /// Both overloads default isCached to false and doRelated to true.
        /// </summary>
        void CacheModuleContent(List<int> moduleContentIds, bool isCached = false, bool doRelated = true);
        void CacheModuleContent(List<ModuleContentHydratedDTO> hydratedContent, bool isCached = false, bool doRelated = true);

        List<ModuleContentHydratedDTO> GetModuleContents(List<int> moduleContentIds);
        string GetPrimaryModuleAttributeContentValue(ModuleHydratedDTO module, ModuleContentHydratedDTO content);

        void AddRecentLocation(int moduleContentId);
    }
}
