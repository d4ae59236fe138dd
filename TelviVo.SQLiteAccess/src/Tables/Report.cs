/*
 * Holds report, user group, company and module ids, plus Type and Data strings, with no sqlite-net
 * attributes.
 */
namespace TelviVo.SQLiteAccess.Tables
{
    public class Report
    {
        public int Id { get; set; }
        public int ReportId { get; set; }
        public int UserGroupId { get; set; }
        public int CompanyId { get; set; }
        public int ModuleId { get; set; }
        public string Type { get; set; }
        public string Data { get; set; }
    }
}
