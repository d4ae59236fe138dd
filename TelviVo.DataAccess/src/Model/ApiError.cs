namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Class that defines the Api's Error.
    /// </summary>
    public class ApiError
    {
        /// <summary>
        /// Error description.
        /// </summary>
        public string error { get; set; }
        /// <summary>
        /// Error description.
        /// </summary>
        public string error_description { get; set; }
    }
}
