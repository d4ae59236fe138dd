namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Defines an email data transfer object.
    /// </summary>
    public class EmailDTO
    {
        /// <summary>
        /// Subject of the email.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// The list of email addresses.
        /// </summary>
        public string EmailAddresses { get; set; }
    }
}
