/*
 * Search request for module content that carries a filter, an optional page, page size and sort
 * direction, the display fields and sort attributes, and an optional sort field type. It is
 * exposed through two request interfaces.
 */
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.Interfaces;
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.DataModel.Search.TransferObjects
{
    public class ModuleContentSearchRequest : IModuleContentSearchRequest, ISearchRequest
    {
        public FilterDTO Filter { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
        public bool? SortDescending { get; set; }
        public ICollection<DisplayFieldDTO> DisplayFields { get; set; }
        public ICollection<SortAttributeDTO> SortAttributes { get; set; }
        public FieldType? SortFieldType { get; set; }
    }
}
