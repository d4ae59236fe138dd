/*
 * Carries the current password, the new password with its confirmation, and a reset flag.
 */
namespace TelviVo.DataModel.MobileEntities
{
    public class ChangePasswordDTO
    {
        public string CurrentPassword { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public bool ResetPassword { get; set; }
    }
}
