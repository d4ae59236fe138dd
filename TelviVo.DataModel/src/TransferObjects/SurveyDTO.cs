/*
 * Carries a survey and its child lists, and can be built as a copy of another survey with one
 * permission or from a sub survey's fields. The copy constructor shares the source's list objects,
 * so later edits to its question groups, rules, actions, export settings or condition calculations
 * appear in both surveys. The sub survey constructor puts the question groups into a new list and
 * leaves every other list empty.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A survey with its question groups, rules, actions, export settings, permissions and
    /// condition calculations.
    /// </summary>
    public class SurveyDTO : SurveyBaseDTO
    {
        /// <summary>
        /// Every list starts empty from its initializer, so a survey made this way has no null
        /// lists until a caller assigns one.
        /// </summary>
        public SurveyDTO()
        {
        }

        /// <summary>
        /// Copies the survey and attaches the given permission as its only permission.
        /// </summary>
        public SurveyDTO(SurveyDTO survey, SurveyPermissionDTO permission)
        {
            SurveyId = survey.SurveyId;
            MasterSurveyId = survey.MasterSurveyId;
            SurveyTypeId = survey.SurveyTypeId;
            MobileDisplayModeTypeId = survey.MobileDisplayModeTypeId;
            SurveyStatusTypeId = survey.SurveyStatusTypeId;
            Name = survey.Name;
            PopulatePreviousAnswers = survey.PopulatePreviousAnswers;
            OrderBy = survey.OrderBy;
            Version = survey.Version;
            EnableScoring = survey.EnableScoring;
            EnableConditionCalculation = survey.EnableConditionCalculation;
            Created = survey.Created;
            Modified = survey.Modified;
            CreatedByUserId = survey.CreatedByUserId;
            LastModifiedByUserId = survey.LastModifiedByUserId;
            IsRequiredQuestionsAnswered = survey.IsRequiredQuestionsAnswered;
            // Assigning the source's lists overwrites the empty initializers, so a null list on
            // the source stays null here.
            QuestionGroups = survey.QuestionGroups;
            Rules = survey.Rules;
            Actions = survey.Actions;
            ExportSettings = survey.ExportSettings;
            ConditionCalculations = survey.ConditionCalculations;
            // Any permissions the source held are dropped, and a null permission still gives a
            // one-item list holding null.
            SurveyPermissions = new List<SurveyPermissionDTO> { permission };
        }

        /// <summary>
        /// Copies the fields a sub survey holds, with its question groups.
        /// </summary>
        public SurveyDTO(SubSurveyDTO subSurvey)
        {
            SurveyId = subSurvey.SurveyId;
            MasterSurveyId = subSurvey.MasterSurveyId;
            SurveyTypeId = subSurvey.SurveyTypeId;
            MobileDisplayModeTypeId = subSurvey.MobileDisplayModeTypeId;
            SurveyStatusTypeId = subSurvey.SurveyStatusTypeId;
            Name = subSurvey.Name;
            PopulatePreviousAnswers = subSurvey.PopulatePreviousAnswers;
            OrderBy = subSurvey.OrderBy;
            Version = subSurvey.Version;
            EnableScoring = subSurvey.EnableScoring;
            // EnableConditionCalculation is not copied, so it keeps its default value.
            Created = subSurvey.Created;
            Modified = subSurvey.Modified;
            CreatedByUserId = subSurvey.CreatedByUserId;
            LastModifiedByUserId = subSurvey.LastModifiedByUserId;
            IsRequiredQuestionsAnswered = subSurvey.IsRequiredQuestionsAnswered;
            // When the sub survey has no groups, the initializer's empty list stays, so
            // QuestionGroups is never null after this constructor.
            if (subSurvey.QuestionGroups != null)
            {
                QuestionGroups = new List<QuestionGroupL0DTO>(subSurvey.QuestionGroups);
            }
        }

        public List<QuestionGroupL0DTO> QuestionGroups { get; set; } = new List<QuestionGroupL0DTO>();
        public IList<RuleDTO> Rules { get; set; } = new List<RuleDTO>();
        public IList<ActionDTO> Actions { get; set; } = new List<ActionDTO>();
        public IList<ExportSettingDTO> ExportSettings { get; set; } = new List<ExportSettingDTO>();
        public IList<SurveyPermissionDTO> SurveyPermissions { get; set; } = new List<SurveyPermissionDTO>();
        public IList<ConditionCalculationDTO> ConditionCalculations { get; set; } = new List<ConditionCalculationDTO>();
    }
}
