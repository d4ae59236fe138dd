/*
 * Carries a password reset request: company and user-group ids, the Eamil address, reset token,
 * company URL and new password.
 */
namespace TelviVo.DataModel.MobileEntities {
    public class ResetPasswordInfoDTO {
        public int CompanyId { get; set; }
        public int UserGroupId { get; set; }
        public string Eamil { get; set; }
        public string ResetToken { get; set; }
        public string CompanyUrl { get; set; }
        public string Password { get; set; }
    }
}
