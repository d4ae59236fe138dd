using System;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// Survey header without question groups, plus EnableConditionCalculation. It is not a base of
    /// SubSurveyDTO despite the name, so shared fields must be kept in step in both classes by
    /// hand.
    /// </summary>
    public class SurveyBaseDTO
    {

        #region Properties


        /// <summary>
        /// Primary identifier of the survey.
        /// </summary>
        /// <value>The identity survey.</value>
        public int SurveyId { get; set; }

        /// <summary>
        /// Parent Survey Id. Value is 0 for Master Surveys.
        /// </summary>
        public int? MasterSurveyId { get; set; }

        /// <summary>
        /// SurveyTypeId
        /// </summary>
        public int SurveyTypeId { get; set; }

        /// <summary>
        /// MobileDisplayModeTypeId
        /// </summary>
        public int MobileDisplayModeTypeId { get; set; }


        /// <summary>
        /// No range check here; an unset instance holds 0.
        /// </summary>
        public int SurveyStatusTypeId { get; set; }

        /// <summary>
        /// Name of the survey
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// True or 1 if previous answers needs to be populated when starting
        /// else any other value.
        /// </summary>
        public int PopulatePreviousAnswers { get; set; }

        /// <summary>
        /// OrderBy is the sort order of the Survey question group list.
        /// </summary>
        public int OrderBy { get; set; }

        /// <summary>
        /// Version of survey
        /// </summary>
        public int? Version { get; set; }

        /// <summary>
        /// Determines if the survey score needs to be calculated
        /// </summary>
        public bool EnableScoring { get; set; }

        /// <summary>
        /// Sits beside EnableScoring, but nothing here links the two flags. It is false unless set.
        /// </summary>
        public bool EnableConditionCalculation { get; set; }

        /// <summary>
        /// Created DateTime
        /// </summary>
        public DateTimeOffset Created { get; set; }


        /// <summary>
        /// Modified DateTime
        /// </summary>
        public DateTimeOffset Modified { get; set; }


        /// <summary>
        /// Created By UserId. UserId of the to which the user access rights will apply
        /// </summary>
        public int CreatedByUserId { get; set; }


        /// <summary>
        /// LastModified By UserId. UserId of the to which the user access rights will apply
        /// </summary>
        public int LastModifiedByUserId { get; set; }

        /// <summary>
        /// Determines if all required questions are answered
        /// </summary>
        public bool IsRequiredQuestionsAnswered { get; set; }

        #endregion
    }
}
