/*
 * Carries a username together with a company's URL and identifier.
 */
namespace TelviVo.DataAccess.Model
{
    public class LoginMessageDTO
    {
        public string Username { get; set; }

        public string CompanyUrl { get; set; }

        public int CompanyId { get; set; }

    }
}
