/*
 * Holds one page of module content search output: the current page number, a maximum result count,
 * the matching full items and a set of value list values.
 */
using TelviVo.DataModel.Search.Interfaces;
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.DataModel.Search.TransferObjects
{
    public class ModuleContentSearchResult : ISearchResult
    {
        public int CurrentPage { get; set; }
        public int MaxResults { get; set; }
        public ICollection<ModuleContentFullDTO> SearchResultsCollection { get; set; }
        public ICollection<ValueListValueDTO> ValueListHash { get; set; }
    }
}
