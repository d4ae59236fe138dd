/*
 * Common search result fields: the current page, a MaxResults count and value-list values.
 */
using System.Collections.Generic;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.Search.Interfaces
{
    public interface ISearchResult
    {
        int CurrentPage { get; set; }
        int MaxResults { get; set; }
        ICollection<ValueListValueDTO> ValueListHash { get; set; }
    }
}
