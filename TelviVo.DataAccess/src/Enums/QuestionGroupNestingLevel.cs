namespace TelviVo.DataAccess.Enums
{
    /// <summary>
    /// Defines the nesting level for a assessment question group.
    /// </summary>
    public enum QuestionGroupNestingLevel
    {
        /// <summary>
        /// Defines the 'parent' level question group.
        /// </summary>
        Level0,

        /// <summary>
        /// Defines the first child level question group.
        /// </summary>
        Level1,

        /// <summary>
        /// Defines the second child level question group.
        /// </summary>
        Level2,
    }
}
