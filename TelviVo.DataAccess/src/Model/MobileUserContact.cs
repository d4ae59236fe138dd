namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Defines a contact of the mobile user.
    /// </summary>
    public class MobileUserContact
    {
        /// <summary>
        /// Contact's first name.
        /// </summary>
        public string Contact_FirstName { get; set; }

        /// <summary>
        /// Contact's last name.
        /// </summary>
        public string Contact_LastName { get; set; }

        /// <summary>
        /// Contact's display name.
        /// </summary>
        public string Contact_DisplayName { get; set; }

        /// <summary>
        /// Contact's email address.
        /// </summary>
        public string Contact_EmailId { get; set; }
    }
}
