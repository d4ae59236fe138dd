/*
 * Carries a report's id and name with a search-type string and logical operator id.
 */
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class ReportMinDTO {
        public Int32 ReportId { get; set; }
        public string Name { get; set; }
        public string ReportSearchType { get; set; }
        public int LogicalOperatorId { get; set; }
    }
}
