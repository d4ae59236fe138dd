/*
 * Base search request: a filter plus paging and sort direction, all nullable so a caller can leave
 * them unset.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.Search.Interfaces
{
    public interface ISearchRequest
    {
        FilterDTO Filter { get; set; }
        int? Page { get; set; }
        int? PageSize { get; set; }
        bool? SortDescending { get; set; }
    }
}
