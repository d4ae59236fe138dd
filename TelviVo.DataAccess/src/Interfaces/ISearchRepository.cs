/*
 * Adds geographic search of module content to a generic repository typed over UserGroup.
 */
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.Search.TransferObjects;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ISearchRepository : IRepository<UserGroup>
    {
        ModuleContentSearchResult GeoSearch(ModuleContentSearchRequest request);
    }
}
