namespace TelviVo.DataAccess.Enums
{
    /// <summary>
    /// Login Status Class
    /// </summary>
    public enum LoginStatus
    {
        /// <summary>
        /// Success
        /// </summary>
        Success = 1,
        /// <summary>
        /// NoConnection
        /// </summary>
        NoConnection = 2,
        /// <summary>
        /// InvalidCredentials
        /// </summary>
        InvalidCredentials = 3,
        /// <summary>
        /// Error
        /// </summary>
        Error = 4,
        /// <summary>
        /// ResetPassword
        /// </summary>
        ResetPassword = 5,
        /// <summary>
        /// Expired
        /// </summary>
        SessionExpired = 6
        
    }
}
