namespace TelviVo.DataAccess.Enums
{
    /// <summary>
    /// Defines a list of statuses available for a assessment survey instance.
    /// </summary>
    public enum AssessmentSurveyInstanceStatus
    {
        /// <summary>
        /// The assessment survey is new.
        /// </summary>
        New,

        /// <summary>
        /// The assessment survey is active.
        /// </summary>
        Active,

        /// <summary>
        /// The assessment survey is complete.
        /// </summary>
        Complete
    }
}
