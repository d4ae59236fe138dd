namespace TelviVo.DataAccess.Enums
{
    /// <summary>
    /// Defines an enumeration of possible modal results.
    /// <para>This is used by the survey, assessments, and reports.</para>
    /// </summary>
    public enum ModalResultStatus
    {
        /// <summary>
        /// Defines a cancelled reuslt.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Defines a succeeded result.
        /// </summary>
        Succeeded,

        /// <summary>
        /// Defines a failed result.
        /// </summary>
        Failed
    }
}
