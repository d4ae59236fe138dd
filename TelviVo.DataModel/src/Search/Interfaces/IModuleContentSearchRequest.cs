/*
 * Extends the base search request with the display fields to return and the attributes to sort by.
 */
using System.Collections.Generic;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.Search.Interfaces
{
    public interface IModuleContentSearchRequest : ISearchRequest
    {
        ICollection<DisplayFieldDTO> DisplayFields { get; set; }
        ICollection<SortAttributeDTO> SortAttributes { get; set; }
    }
}
