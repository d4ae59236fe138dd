/*
 * Holds one sort rule of a report: the attribute, its position SortOrder, and whether it sorts
 * descending.
 */
namespace TelviVo.DataModel.TransferObjects {
    public class SortAttributeDTO
    {
        public int SortAttributeId { get; set; }
        public int ReportId { get; set; }
        public int ModuleAttributeId { get; set; }
        public bool SortDescending { get; set; }
        public int SortOrder { get; set; }
    }
}
