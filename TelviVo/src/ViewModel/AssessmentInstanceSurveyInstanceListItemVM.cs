/*
 * Wraps one survey and its optional started instance as a list row that raises change
 * notifications for the modified date, the editor and the status. The constructor copies the
 * survey id and name, stores the instance and then derives the display values, so the status is
 * set before construction returns. Assigning SurveyInstance later raises no notification and
 * recomputes nothing. Callers that replace or change the instance must call
 * UpdateSurveyInstanceDisplayValues again.
 */
using System;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class AssessmentInstanceSurveyInstanceListItemVM : ViewModelBase
    {
        private string _modifiedDate;
        private string _modifiedBy;
        private AssessmentSurveyInstanceStatus _surveyInstanceStatus;

        public int SurveyId { get; set; }
        public string SurveyName { get; set; }
        public string ModifiedDate
        {
            get { return _modifiedDate; }
            set
            {
                _modifiedDate = value;
                NotifyPropertyChanged(nameof(ModifiedDate));
            }
        }

        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set
            {
                _modifiedBy = value;
                NotifyPropertyChanged(nameof(ModifiedBy));
            }
        }

        public AssessmentSurveyInstanceStatus SurveyInstanceStatus
        {
            get { return _surveyInstanceStatus; }
            set
            {
                _surveyInstanceStatus = value;
                NotifyPropertyChanged(nameof(SurveyInstanceStatus));
            }
        }

        public SurveyInstanceHydrateDTO SurveyInstance { get; set; }

        /// <summary>
        /// The survey is read without a null check, so it must be non-null. With the default null
        /// instance the status becomes New, and ModifiedDate and ModifiedBy stay unset.
        /// </summary>
        public AssessmentInstanceSurveyInstanceListItemVM(SurveyDTO survey, SurveyInstanceHydrateDTO surveyInstance = null)
        {
            SurveyId = survey.SurveyId;
            SurveyName = survey.Name;
            SurveyInstance = surveyInstance;
            UpdateSurveyInstanceDisplayValues();
        }

        /// <summary>
        /// Status rules: a missing instance or a Modified of MinValue is New, even if
        /// Completed is set. A Completed later than MinValue is Complete. Anything else is
        /// Active.
        /// </summary>
        public void UpdateSurveyInstanceDisplayValues()
        {
            // validate we have a survey instance
            // if no, instance hasn't been started so is incomplete
            if (SurveyInstance == null || SurveyInstance.Modified == DateTimeOffset.MinValue)
                SurveyInstanceStatus = AssessmentSurveyInstanceStatus.New;
            else
                // if yes, instance has been started, validate if completed
                if (SurveyInstance.Completed.HasValue && SurveyInstance.Completed > DateTimeOffset.MinValue)
                    SurveyInstanceStatus = AssessmentSurveyInstanceStatus.Complete;
                else
                    SurveyInstanceStatus = AssessmentSurveyInstanceStatus.Active;

            // Date and editor text are set only when an instance exists. If the instance is set
            // back to null, the previous text is kept rather than cleared.
            if(SurveyInstance != null)
            {
                var dateTimeLocalizer = DependencyService.Get<IDateTimeLocalization>();
                // Modified is taken as UTC, passed to the platform date-time localizer, and then
                // formatted with the pattern from DateTimeConverter.DateTimeOffSetConversion.
                ModifiedDate = dateTimeLocalizer.GetLocalizedDateTime(SurveyInstance.Modified.UtcDateTime).ToString(DateTimeConverter.DateTimeOffSetConversion());
                // The editor is looked up by the instance's LastModifiedByUserId. If the user is
                // missing or has a null name, the text falls back to "Unknown".
                ModifiedBy = SqlUoW.Users.GetByUserGroupId(SurveyInstance.LastModifiedByUserId)?.Name ?? "Unknown";
            }
        }
    }
}
