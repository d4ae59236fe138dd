/*
 * Two wrappers, each holding a list under a property named value: one of bookmark DTOs and one of
 * bookmark entities.
 */
using TelviVo.DataModel.Entities;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class BookmarkByModuleContentIdResult
    {
        public List<BookmarkDTO> value { get; set; }
    }
    public class BookmarkResults
    {
        public List<Bookmark> value { get; set; }
    }
}
