
/*
 * Holds primary and secondary contact names, phones and emails for a company id. It carries no
 * sqlite-net attributes and has no Id property.
 */
namespace TelviVo.SQLiteAccess.Tables
{
    public class CompanyAdminInfo
    {
        public int CompanyId { get; set; }
        public string PrimaryContactName { get; set; }
        public string PrimaryContactPhone { get; set; }
        public string PrimaryContactEmail { get; set; }
        public string SecondaryContactName { get; set; }
        public string SecondaryContactPhone { get; set; }
        public string SecondaryContactEmail { get; set; }
    }
}
