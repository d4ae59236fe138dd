namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Defines a class that contains user credentials.
    /// </summary>
    public class Credentials
    {
        /// <summary>
        /// User's email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// User's password.
        /// </summary>
        public string Password { get; set; }
    }
}
