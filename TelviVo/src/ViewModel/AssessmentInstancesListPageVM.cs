using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataAccess;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess;
using TelviVo.ViewModel.Stores;
using TelviVo.Services;

namespace TelviVo.ViewModel
{
    public class AssessmentInstancesListPageVM : ViewModelBase
    {
        #region Fields

        private bool _loadingInstances;

        private string _message;

        private int _masterAssessmentId;

        private int _moduleContentId;

        private ObservableCollection<AssessmentInstanceListItemVM> _assessmentInstances;

        #endregion Fields

        #region Commands

        public ICommand ShowSortDialogCommand => new Command(ShowSortDialog);

        public ICommand EditInstanceCommand => new Command<AssessmentInstanceListItemVM>(EditAssessmentInstance);

        /// <summary>
        /// The add button starts a new instance as the assessment's row on the survey tab does; the row hands
        /// its command over when it opens this page.
        /// </summary>
        public ICommand AddInstanceCommand { get; set; }

        #endregion Commands

        #region Properties

        private bool _listInDescendingOrder { get; set; }

        public bool LoadingInstances
        {
            get { return _loadingInstances; }
            set
            {
                _loadingInstances = value;
                NotifyPropertyChanged();
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyPropertyChanged();
            }
        }

        private int _selectedAssessmentInstanceId { get; set; }

        public bool CanCreate => AddInstanceCommand != null;

        public ObservableCollection<AssessmentInstanceListItemVM> AssessmentInstances
        {
            get { return _assessmentInstances; }
            set
            {
                _assessmentInstances = value;
                NotifyPropertyChanged();
            }
        }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the VM for List Assessment Instances class.
        /// </summary>
        /// <param name="masterAssessmentId">Id of the Master Assessment.</param>
        /// <param name="moduleContentId">Id of the Module under which the Master Assessment belongs to.</param>
        public AssessmentInstancesListPageVM(int masterAssessmentId, int moduleContentId)
        {
            _masterAssessmentId = masterAssessmentId;
            _moduleContentId = moduleContentId;
            // Newest first is the initial order, and the load applies whatever direction is stored
            // here, so a later sort choice carries over to any reload.
            _listInDescendingOrder = true;
            // The load is async void, so the constructor returns before any data arrives; failures
            // are caught and logged inside the load and never reach the caller.
            LoadAssessmentInstances();
        }

        /// <summary>
        /// Load Assessment Instances.
        /// </summary>
        private async void LoadAssessmentInstances()
        {
            try
            {
                // Set the Loading Message and turn on the Loading Indicator
                Message = "Loading Surveys";
                LoadingInstances = true;

                await Task.Run(async () => {
                    // If the list of associated assessment instances to the master
                    // assessment has been retrieved
                    var surveyInstance = await UoW.AssessmentInstances.GetAssessmentInstancesByPage(_masterAssessmentId, _moduleContentId, 1, 1000, false);

                    if (surveyInstance != null)
                    {
                        // Create the instances for the observable collection by selecting instance information from
                        // the raw data and creating a list item instance based on that data. Also assign to each
                        // survey instance a reference to its original data object and set the property for active
                        // if that instance has no completed date specified
                        AssessmentInstances = new ObservableCollection<AssessmentInstanceListItemVM>(surveyInstance.Select(x => new AssessmentInstanceListItemVM
                        {
                            LastModifiedByUserName = SqlUoW.Users.GetByUserGroupId(x.LastModifiedByUserId)?.Name ?? "Unknown",
                            LastModifiedDate = DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(x.Modified.UtcDateTime).ToString(DateTimeConverter.DateTimeOffSetConversion()),
                            IsActive = x.Completed == null || x.Completed == DateTimeOffset.MinValue,
                            MasterAssessmentId = _masterAssessmentId,
                            AssessmentInstanceInfo = x
                        }));

                        // Sort the assessment instances by the modified date
                        SortByModifiedDate(_listInDescendingOrder);
                    }
                });
            }
            catch (Exception ex)
            {
                var customEventDictionary = new Dictionary<string, string>() { { "Analytics Message", "Exception in SurveyInstanceListVM method LoadSurveyInstances." } };
                Crashes.TrackError(ex, customEventDictionary);
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyInstanceListVM method LoadSurveyInstances.", Ex = ex });
            }
            finally
            {
                // Set the Loading Message and turn off the Loading Indicator
                Message = AssessmentInstances?.Count == 0 ? "No Surveys Found." : "";
                LoadingInstances = false;
            }
        }

        /// <summary>
        /// Shows toggle dropdown for sort options.
        /// </summary>
        private async void ShowSortDialog()
        {
            Message = "Sorting Surveys";
            var actions = new string[] { "Last Modified (ascending)", "Last Modified (descending)" };
            // Cancel or dismissing the sheet matches no case, so the current order stays as it is.
            switch (await NavigationService.DisplayActionSheet("Sort by", "Cancel", actions))
            {
                case "Last Modified (ascending)":
                    SortByModifiedDate(false);
                    break;
                case "Last Modified (descending)":
                    SortByModifiedDate(true);
                    break;
            }
        }

        /// <summary>
        /// Sort the Assessment Instances by the modified date property.
        /// </summary>
        /// <param name="orderDesc">true, if the list should be in descending order, otherwise ascending.</param>
        private void SortByModifiedDate(bool orderDesc)
        {
            // Nothing to sort until a load has produced a list.
            if (AssessmentInstances == null)
                return;

            // Turn the loading indicator on
            LoadingInstances = true;
            Message = "Sorting Instances";
            // Stored so that the next load re-applies the same direction.
            _listInDescendingOrder = orderDesc;
            // A new collection is assigned rather than reordering in place, so the setter raises
            // one property change and the bound list is rebuilt from it.
            AssessmentInstances = orderDesc
                // Sort the instances by the modified date in descending OR ascending (based on param) order
                ? new ObservableCollection<AssessmentInstanceListItemVM>(AssessmentInstances.OrderByDescending(x => x.LastModifiedDate))
                : new ObservableCollection<AssessmentInstanceListItemVM>(AssessmentInstances.OrderBy(x => x.LastModifiedDate));

            // Turn the loading indicator off
            LoadingInstances = false;
        }

        /// <summary>
        /// Opens up the selected assessment instance in edit mode.
        /// </summary>
        /// <param name="assessmentInstanceListItem"></param>
        private async void EditAssessmentInstance(AssessmentInstanceListItemVM assessmentInstanceListItem)
        {
            try
            {
                // Set the selected assessment instance Id for later use in case data needs to be reloaded
                _selectedAssessmentInstanceId = assessmentInstanceListItem.AssessmentInstanceInfo.AssessmentInstanceId;

                // Turn on the Loading Indicator
                NotificationService.DialogService.ShowLoading("Preparing Assessment", "Please Wait", false);

                // When the Assessment Instance is being reloaded, reload the data on a separate thread to keep
                // the app responsive
                await Task.Run(async () =>
                {
                    var assessmentInstance = await UoW.AssessmentInstances.GetHydratedAssessmentInstance(assessmentInstanceListItem.AssessmentInstanceInfo.AssessmentInstanceId, 0);

                    // Once the selected assessment instance has been reloaded, navigate to the
                    // assessment instance landing page, where the Assessment Instance can be edited
                    await NavigationService.PushAsync(new AssessmentInstanceLandingPageVM(new AssessmentStore(assessmentInstance, 0)), "Take Assessment: " + assessmentInstance?.Assessment?.Assessment?.Name, false);

                });
            }
            catch (Exception ex)
            {
                var customEventDictionary = new Dictionary<string, string>() { { "Analytics Message", "Exception in SurveyListItemVM method EditSurveyInstance." } };
                Crashes.TrackError(ex, customEventDictionary);
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SurveyListItemVM method EditSurveyInstance.", Ex = ex });
            }
            finally
            {
                // Turn off the Loading indicator
                NotificationService.DialogService.HideLoading();
            }
        }
    }
}
