using System;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Survey Instance object.  Used to create a new survey instance.
    /// </summary>
    public class MobileSurveyInstanceDTO
    {
        /// <summary>
        /// The local survey instance identifier.  Nullable.
        /// </summary>
        public int? LocalSurveyInstanceId { get; set; }

        /// <summary>
        /// True if this entity is available offline.  Else false.
        /// </summary>
        public bool IsAvailableOffline { get; set; }

        /// <summary>
        /// Survey Instance Id
        /// </summary>
        public int SurveyInstanceId { get; set; }

        /// <summary>
        /// Module Content Id
        /// </summary>
        public int ModuleContentId { get; set; }

        /// <summary>
        /// Survey Identifier.
        /// </summary>
        public int SurveyId { get; set; }

        /// <summary>
        /// Master Survey Identifier.
        /// </summary>
        public int? MasterSurveyId { get; set; }

        /// <summary>
        /// Created By User Identifier.
        /// </summary>
        public int CreatedByUserId { get; set; }

        /// <summary>
        /// Last Modified By User Identifier.
        /// </summary>
        public int LastModifiedByUserId { get; set; }

        /// <summary>
        /// Completed By User Identifier.
        /// </summary>
        public int? CompletedByUserId { get; set; }

        /// <summary>
        /// Original dateTime this record was created.
        /// </summary>
        public DateTimeOffset Created { get; set; }

        /// <summary>
        /// Original dateTime this record was modified.
        /// </summary>
        public DateTimeOffset Modified { get; set; }

        /// <summary>
        /// Original dateTime this record was completed.
        /// </summary>
        public DateTimeOffset? Completed { get; set; }

        /// <summary>
        /// The hydrated survey instance dynamic grammar object.
        /// </summary>
        public SurveyInstanceHydrateDTO HydratedSurveyInstance { get; set; }
    }
}
