/*
 * Describes one company instance open to a user, pairing the company with its API address and the
 * user's account there.
 */
namespace TelviVo.DataAccess.Model
{
    public class AvailableInstance
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string ApiUrl { get; set; }
        public string Username { get; set; }
        public int UserGroupId { get; set; }
        public bool IsLoaded { get; set; }
        public string InstanceId { get; set; }
    }
}
