/*
 * Plain data holder pairing a query string with an optional module content id.
 */
namespace TelviVo.DataModel.Search.TransferObjects
{
    public class GqlSearch
    {
        public int? ModuleContentId { get; set; }
        public string Query { get; set; }
    }
}
