/*
 * Holds the name, phone and email of a primary and a secondary contact, all as plain strings with
 * no checks here.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class CompanyAdminInfoDTO
    {
        public string PrimaryContactName { get; set; }
        public string PrimaryContactPhone { get; set; }
        public string PrimaryContactEmail { get; set; }
        public string SecondaryContactName { get; set; }
        public string SecondaryContactPhone { get; set; }
        public string SecondaryContactEmail { get; set; }
    }
}
