using System;

namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Defines a mobile survey instance item.
    /// </summary>
    public class SurveyInstanceItem
    {
        /// <summary>
        /// Survey Identifier.
        /// </summary>
        public int SurveyId { get; set; }

        /// <summary>
        /// Survey Instance Identifier.
        /// </summary>
        public int SurveyInstanceId { get; set; }

        /// <summary>
        /// Module Content Identifier.
        /// </summary>
        public int ModuleContentId { get; set; }

        /// <summary>
        /// Completed Date.
        /// </summary>
        public DateTimeOffset? Completed { get; set; }
    }
}
