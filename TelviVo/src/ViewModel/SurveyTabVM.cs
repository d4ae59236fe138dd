/*
 * Drives a tab that lists surveys and assessments for one module content. The constructor
 * subscribes to MessagingCenter messages and starts two background loads. These fill the bindable
 * collections and keep snapshots in _surveyListCopy and _assessmentListCopy. The sort dialogs map
 * an action-sheet label to a sort method, and every sort rebuilds the visible collection from its
 * snapshot, either by name or by an id order read from SQLite. Messages from other view models
 * refresh one list item, or gather ids and then push a newer survey modified date onto an
 * assessment instance. CleanupPage drops all five subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class SurveyTabVM : ViewModelBase
    {
        private bool _loadingSurveys;
        private bool _showSurveys;
        private string _surveyMessage;
        private ModuleHydratedDTO _module { get; set; }
        /// <summary>
        /// Its ModuleContentId scopes every load and sort query in this class, and it is passed to
        /// each list item.
        /// </summary>
        private ModuleContentHydratedDTO _moduleContent { get; set; }
        public bool LoadingSurveys
        {
            get => _loadingSurveys;
            set
            {
                _loadingSurveys = value;
                NotifyPropertyChanged(nameof(LoadingSurveys));
            }
        }
        public bool ShowSurveys
        {
            get => _showSurveys;
            set
            {
                _showSurveys = value;
                NotifyPropertyChanged(nameof(ShowSurveys));
            }
        }
        public string SurveyMessage
        {
            get => _surveyMessage;
            set
            {
                _surveyMessage = value;
                NotifyPropertyChanged(nameof(SurveyMessage));
            }
        }

        /// <summary>
        /// Snapshot taken when a load finds surveys. The sorts read from it instead of Surveys, so
        /// each sort starts from the same full set rather than from the previous order.
        /// </summary>
        private List<SurveyListItemVM> _surveyListCopy { get; set; }
        private System.Collections.ObjectModel.ObservableCollection<SurveyListItemVM> _surveys;
        public System.Collections.ObjectModel.ObservableCollection<SurveyListItemVM> Surveys
        {
            get => _surveys;
            set
            {
                _surveys = value;
                NotifyPropertyChanged(nameof(Surveys));
            }
        }

        /// <summary>
        /// Builds a new Command on every read of the property.
        /// </summary>
        public ICommand ShowSortSurveysDialogCommand => new Command(ShowSortDialog);

        private bool _loadingAssessments;
        private bool _showAssessments;
        private string _assessmentsMessage;
        public bool LoadingAssessments
        {
            get => _loadingAssessments;
            set
            {
                _loadingAssessments = value;
                NotifyPropertyChanged(nameof(LoadingAssessments));
            }
        }
        public bool ShowAssessments
        {
            get => _showAssessments;
            set
            {
                _showAssessments = value;
                NotifyPropertyChanged(nameof(ShowAssessments));
            }
        }
        public string AssessmentsMessage
        {
            get => _assessmentsMessage;
            set
            {
                _assessmentsMessage = value;
                NotifyPropertyChanged(nameof(AssessmentsMessage));
            }
        }

        /// <summary>
        /// Snapshot of the loaded assessments, used as the source for every assessment sort in the
        /// same way as _surveyListCopy.
        /// </summary>
        private List<AssessmentListItemVM> _assessmentListCopy { get; set; }
        private System.Collections.ObjectModel.ObservableCollection<AssessmentListItemVM> _assessments;
        public System.Collections.ObjectModel.ObservableCollection<AssessmentListItemVM> Assessments
        {
            get => _assessments;
            set
            {
                _assessments = value;
                NotifyPropertyChanged(nameof(Assessments));
            }
        }
        public ICommand ShowSortAssessmentsDialogCommand => new Command(ShowSortAssessmentsDialog);


        /// <summary>
        /// These three ids are context for UpdateAssessmentInstanceModifiedDate, filled in by the
        /// parameter messages subscribed below. 0 means not yet set, but only the assessment
        /// instance id is checked for it.
        /// </summary>
        private int _surveyId = 0;
        private int _moduleContentId = 0;
        private int _assessmentInstanceId = 0;

        /// <summary>
        /// Subscribes before loading. LoadSurveys and LoadAssessments are async void, so the
        /// constructor returns while both loads still run, and the collections stay null until a
        /// load finds data.
        /// </summary>
        public SurveyTabVM(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent)
        {
            _module = module;
            _moduleContent = moduleContent;
            SubscribeToMessages();
            LoadSurveys();
            LoadAssessments();
        }

        private void SubscribeToMessages()
        {
            // Message names and sender types must match the senders exactly to be delivered.
            // CleanupPage unsubscribes each one with the same type arguments.
            Xamarin.Forms.MessagingCenter.Subscribe<QuestionAnswerVMBase>(this, "QuestionAnswerVMBase:UpdateAssessmentModifiedDate", UpdateAssessmentInstanceModifiedDate);

            Xamarin.Forms.MessagingCenter.Subscribe<QuestionGroupListVM, SurveyDTO>
                (this, "QuestionGroupListVM:UpdateSurveyTabSurveyListItem", UpdateSurveyListItem);

            // Carries a master assessment id; UpdateAssessmentListItem refreshes only the matching
            // row.
            Xamarin.Forms.MessagingCenter.Subscribe<AssessmentInstanceLandingPageVM, int>
                (this, "AssessmentInstanceLandingPageVM:UpdateAssessmentListItem", UpdateAssessmentListItem);

            // Only records the id. Nothing is refreshed until the modified-date message arrives.
            Xamarin.Forms.MessagingCenter.Subscribe<AssessmentInstanceLandingPageVM, int>
                (this, "AssessmentInstanceLandingPageVM:UpateAssessmentInstanceId", (sender, assessmentInstanceId) => 
                {
                    _assessmentInstanceId = assessmentInstanceId;
                });

            // Supplies the survey and module content ids that, together with
            // _assessmentInstanceId, select which survey instance to read.
            Xamarin.Forms.MessagingCenter.Subscribe<AssessmentInstanceModuleContentListItemVM, AssessmentSurveyModuleContentDTO>
                (this, "AssessmentInstanceModuleContentListItemVM:UpdateAssessmentParameter", (sender, assessmentInfo) =>
                {
                    _moduleContentId = assessmentInfo.ModuleContentId;
                    _surveyId = assessmentInfo.SurveyId;
                });

        }

        /// <summary>
        /// Copies the latest survey instance's modified date onto the assessment instance only when
        /// it is newer, then reloads the assessment list. Example: assessment modified at 10:00 and
        /// survey instance at 10:05 gives an update to 10:05 and a reload. A survey instance at
        /// 09:55 changes nothing.
        /// </summary>
        private async void UpdateAssessmentInstanceModifiedDate(object sender)
        {
            // No assessment instance has been announced yet, so there is nothing to compare.
            if (_assessmentInstanceId == 0)
            {
                return;
            }

            await Task.Run(() =>
            {
                // Reads run through SqlUoW, while the write below goes through UoW.
                var surveyInstance = SqlUoW.SurveyInstances.GetLastUpdatedInstanceInstance(_assessmentInstanceId, _surveyId, _moduleContentId);

                // A null result or a non-positive id means no matching survey instance exists, so
                // the assessment instance is left untouched.
                if(surveyInstance != null && surveyInstance.SurveyInstanceId > 0)
                {
                    var assessmentInstance = SqlUoW.AssessmentInstances.GetByAssessmentInstanceId(_assessmentInstanceId);
                    if(assessmentInstance.ModifiedDate < surveyInstance.ModifiedDate)
                    {
                        UoW.AssessmentInstances.UpdateAssessmentInstanceModifiedDate(_assessmentInstanceId, surveyInstance.ModifiedDate);
                        LoadAssessments();
                    }
                }
            });

        }

        /// <summary>
        /// Shows a loading state, queries surveys with their instance counts off the UI thread, and
        /// builds the list and snapshot. Failures are reported and logged rather than thrown,
        /// because this async void method has no caller to receive them.
        /// </summary>
        private async void LoadSurveys()
        {
            try
            {
                SurveyMessage = "Loading Surveys";
                LoadingSurveys = true;
                await Task.Run(async () =>
                {
                    // The awaited query's exceptions surface through the awaited Task.Run and land
                    // in the catch below.
                    var surveysWithCounts = await UoW.SurveyInstances.GetSurveysAndSurveyInstanceCount(_moduleContent.ModuleContentId);

                    // When the query returns null or an empty list, Surveys and the snapshot keep
                    // their previous values, which are null on the first load.
                    if (surveysWithCounts?.Count > 0)
                    {
                        // Ordered by name, so the first view matches the "Survey Name (A-Z)"
                        // option. Each item receives the module content id.
                        Surveys = new System.Collections.ObjectModel.ObservableCollection<SurveyListItemVM>(surveysWithCounts?.OrderBy(x => x.Name)
                            .Select(x => new SurveyListItemVM(x, _moduleContent.ModuleContentId)));
                        _surveyListCopy = new List<SurveyListItemVM>(Surveys);
                    }
                });
            }
            catch (Exception ex)
            {
                // Reports the failure to App Center with a fixed property and to the local log.
                // The finally block still runs, so the tab shows the empty message if nothing was
                // loaded.
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in Survey Tab View Model method LoadSurveys." }
                };
                Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in Survey Tab View Model method LoadSurveys.",
                    Ex = ex
                });
            }
            finally
            {
                LoadingSurveys = false;
                // A null Surveys gives a null count, and comparing null with 0 yields false, so a
                // failed first load also hides the list.
                ShowSurveys = Surveys?.Count > 0;
                if (!ShowSurveys)
                {
                    // In the non-empty case the message set at the start is left as it was.
                    SurveyMessage = "No Surveys Found.";
                }
            }
        }

        /// <summary>
        /// Same flow as LoadSurveys for assessments. It also runs again from
        /// UpdateAssessmentInstanceModifiedDate to pick up the new dates.
        /// </summary>
        private async void LoadAssessments()
        {
            try
            {
                AssessmentsMessage = "Loading Assessments Alex";
                LoadingAssessments = true;
                await Task.Run(async () =>
                {
                    var assessmentsWithCounts = await UoW.AssessmentInstances.GetAssessmentsWithAssessmentInstanceCount(_moduleContent.ModuleContentId);

                    if (assessmentsWithCounts?.Count > 0)
                    {
                        Assessments = new System.Collections.ObjectModel.ObservableCollection<AssessmentListItemVM>
                             (assessmentsWithCounts?.OrderBy(x => x.Name)
                            .Select(x => new AssessmentListItemVM(x, _moduleContent.ModuleContentId)));
                        // Snapshot built from the new collection, so snapshot and visible list
                        // hold the same item objects.
                        _assessmentListCopy = Assessments.ToList();
                    }
                });
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in SurveyTabVM method LoadAssessments." }
                };
                Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in SurveyTabVM method LoadAssessments.",
                    Ex = ex
                });
            }
            finally
            {
                LoadingAssessments = false;
                // False when Assessments is null or empty, by the same null comparison as for
                // surveys.
                ShowAssessments = Assessments?.Count > 0;
                if (!ShowAssessments)
                {
                    AssessmentsMessage = "No Assessments Found.";
                }
            }
        }

        /// <summary>
        /// Maps the chosen label to a sort. "Incomplete Surveys" orders by modified date,
        /// descending. The two "Last Completed" options order by completed date in the stated
        /// direction. Cancel, or any result not listed, matches no case and leaves the list as it
        /// is.
        /// </summary>
        private async void ShowSortDialog()
        {
            SurveyMessage = "Sorting Surveys";

            // Each label must equal its case string below exactly, or the choice is ignored.
            var sortOptions = new string[] { "Survey Name (A-Z)", "Survey Name (Z-A)", "Incomplete Surveys", "Last Completed (ascending)", "Last Completed (descending)" };
            var selection = await NavigationService.DisplayActionSheet("Sort by", "Cancel", sortOptions);
            switch (selection)
            {
                case "Survey Name (A-Z)":
                    SortByName(false);
                    break;

                case "Survey Name (Z-A)":
                    SortByName(true);
                    break;

                case "Incomplete Surveys":
                    SortByActiveOrCompletedSurveyInstances(true, true);
                    break;

                case "Last Completed (ascending)":
                    SortByActiveOrCompletedSurveyInstances(false, false);
                    break;

                case "Last Completed (descending)":
                    SortByActiveOrCompletedSurveyInstances(true, false);
                    break;
            }
        }

        /// <summary>
        /// Keeps LoadingAssessments on for the whole dialog, from before the action sheet opens
        /// until the chosen sort returns, and then clears it whatever was picked.
        /// </summary>
        public async void ShowSortAssessmentsDialog()
        {
            AssessmentsMessage = "Sorting Assessments";
            LoadingAssessments = true;
            var sortOptions = new string[] { "Assessment Name (A-Z)", "Assessment Name (Z-A)", "Incomplete Assessments", "Last Completed (ascending)", "Last Completed (descending)" };
            var selection = await NavigationService.DisplayActionSheet("Sort by", "Cancel", sortOptions);
            switch (selection)
            {
                case "Assessment Name (A-Z)":
                    SortAssessmentsByName(false);
                    break;

                case "Assessment Name (Z-A)":
                    SortAssessmentsByName(true);
                    break;

                case "Incomplete Assessments":
                    SortByActiveOrCompletedAssessmentInstances(true, true);
                    break;

                case "Last Completed (ascending)":
                    SortByActiveOrCompletedAssessmentInstances(false, false);
                    break;

                case "Last Completed (descending)":
                    SortByActiveOrCompletedAssessmentInstances(true, false);
                    break;
            }
            LoadingAssessments = false;
        }

        /// <summary>
        /// Orders the snapshot by Name in the requested direction and replaces Surveys with the
        /// result. The snapshot itself is never reordered.
        /// </summary>
        private void SortByName(bool orderDesc)
        {
            LoadingSurveys = true;
            List<SurveyListItemVM> sortedList;
            if (orderDesc)
            {
                sortedList = _surveyListCopy.OrderByDescending(s => s.Name).ToList();
            }
            else
            {
                sortedList = _surveyListCopy.OrderBy(s => s.Name).ToList();
            }

            // Collapses each row's panel and clears its animation flags, so reordered rows do not
            // appear expanded or mid-animation. Every sort method does the same.
            foreach (var item in sortedList)
            {
                item.AnimationPanel.PanelIsExpanded = false;
                item.AnimationPanel.AnimateIconToggle = false;
                item.AnimationPanel.AnimatePanelHeightToggle = false;
            }

            // Assigns a new collection rather than moving items, so a single property change
            // notification redraws the whole list.
            Surveys = new System.Collections.ObjectModel.ObservableCollection<SurveyListItemVM>(sortedList);
            LoadingSurveys = false;
        }

        /// <summary>
        /// Assessment counterpart of SortByName, run while ShowSortAssessmentsDialog holds the
        /// loading flag.
        /// </summary>
        private void SortAssessmentsByName(bool orderDesc)
        {
            LoadingAssessments = true;
            List<AssessmentListItemVM> sortedList;
            if (orderDesc)
            {
                sortedList = _assessmentListCopy.OrderByDescending(s => s.Name).ToList();
            }
            else
            {
                sortedList = _assessmentListCopy.OrderBy(s => s.Name).ToList();
            }

            foreach (var item in sortedList)
            {
                item.AnimationPanel.PanelIsExpanded = false;
                item.AnimationPanel.AnimateIconToggle = false;
                item.AnimationPanel.AnimatePanelHeightToggle = false;
            }

            Assessments = new System.Collections.ObjectModel.ObservableCollection<AssessmentListItemVM>(sortedList);
        }

        /// <summary>
        /// Asks SQLite for master survey ids in date order, by modified date when sortActive is
        /// true and otherwise by completed date, then arranges the snapshot to follow that order.
        /// Surveys without a returned id follow, sorted by name.
        /// </summary>
        private void SortByActiveOrCompletedSurveyInstances(bool orderDesc, bool sortActive)
        {
            try
            {
                LoadingSurveys = true;
                List<int> ids;
                if (sortActive)
                {
                    ids = SqlUoW.SurveyInstances.SortSurveyInstancesByModifiedDate(_moduleContent.ModuleContentId, orderDesc);
                }
                else
                {
                    ids = SqlUoW.SurveyInstances.SortSurveyInstancesByCompletedDate(_moduleContent.ModuleContentId, orderDesc);
                }

                // Join keeps the order of ids, the outer sequence. Example: ids [7, 3] and
                // snapshot A(3), B(5), C(7) give [C, A]. A repeated id would repeat its survey.
                var sortedList = ids.Join(_surveyListCopy, id => id, survey => survey.MasterSurveyId, (id, survey) => survey).ToList();
                // Any survey the query did not return, here B(5), is appended by name, so the
                // example ends as [C, A, B] and no survey disappears from the tab.
                var missing = _surveyListCopy.Where(x => !sortedList.Any(y => y.MasterSurveyId == x.MasterSurveyId)).OrderBy(x => x.Name).ToList();

                sortedList.AddRange(missing);

                foreach (var item in sortedList)
                {
                    item.AnimationPanel.PanelIsExpanded = false;
                    item.AnimationPanel.AnimateIconToggle = false;
                    item.AnimationPanel.AnimatePanelHeightToggle = false;
                }

                Surveys = new System.Collections.ObjectModel.ObservableCollection<SurveyListItemVM>(sortedList);
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in SurveyTabVM:SortByActiveSurveyInstance." }
                };
                Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Ex = ex,
                    Message = "Exception in SurveyTabVM:SortByActiveSurveyInstance"
                });
                // Tells the user after logging. The finally block still clears the loading flag,
                // and Surveys keeps its previous order.
                NotificationService.DialogService.PresentOKAlert("Error", "An error was encountered while sorting the survey instances, please try again.", "Ok");
            }
            finally
            {
                LoadingSurveys = false;
            }
        }

        /// <summary>
        /// Assessment counterpart of the survey sort. It picks the modified-date or completed-date
        /// id list from SQLite the same way, then orders the snapshot by it.
        /// </summary>
        private void SortByActiveOrCompletedAssessmentInstances(bool orderDesc, bool sortActive)
        {
            try
            {
                List<int> assessmentIds;
                if (sortActive)
                {
                    assessmentIds = SqlUoW.AssessmentInstances.SortAssessmentInstancesByModifiedDate(_moduleContent.ModuleContentId, orderDesc);
                }
                else
                {
                    assessmentIds = SqlUoW.AssessmentInstances.SortAssessmentInstancesByCompletedDate(_moduleContent.ModuleContentId, orderDesc);
                }

                // Keeps only assessments whose id was returned and orders them by the id's first
                // position. Example: ids [9, 4] and snapshot X(4), Y(9), Z(2) give [Y, X]. Unlike
                // the Join, a repeated id cannot repeat an item.
                var sortedList = _assessmentListCopy.Where(x => assessmentIds.Contains(x.MasterAssessmentId)).OrderBy(x => assessmentIds.IndexOf(x.MasterAssessmentId)).ToList();
                // Z(2) was not returned, so it is appended by name, giving [Y, X, Z].
                var missing = _assessmentListCopy.Where(x => !sortedList.Any(y => y.MasterAssessmentId == x.MasterAssessmentId)).OrderBy(x => x.Name).ToList();

                sortedList.AddRange(missing);

                foreach (var item in sortedList)
                {
                    item.AnimationPanel.PanelIsExpanded = false;
                    item.AnimationPanel.AnimateIconToggle = false;
                    item.AnimationPanel.AnimatePanelHeightToggle = false;
                }

                Assessments = new System.Collections.ObjectModel.ObservableCollection<AssessmentListItemVM>(sortedList);
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in SurveyTabVM:SortByActiveOrCompletedAssessmentInstances." }
                };
                Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO
                {
                    Ex = ex,
                    Message = "Exception in SurveyTabVM:SortByActiveOrCompletedAssessmentInstances."
                });
                NotificationService.DialogService.PresentOKAlert("Error", "An error was encountered while sorting the survey instances, please try again.", "Ok");
            }
        }

        /// <summary>
        /// Finds the visible row with the same MasterSurveyId and reloads its instances. Nothing
        /// happens if Surveys is still null or no row matches.
        /// </summary>
        private void UpdateSurveyListItem(object sender, SurveyDTO hydratedSurvey)
        {
            var surveyToUpdate = Surveys?.FirstOrDefault(s => s.MasterSurveyId == hydratedSurvey.MasterSurveyId);

            if (surveyToUpdate != null)
            {
                surveyToUpdate.LoadSurveyInstances(true);
            }
        }

        /// <summary>
        /// Finds the row with the given master assessment id and refreshes its instances. Rows with
        /// no match are left alone.
        /// </summary>
        private void UpdateAssessmentListItem(object sender, int masterAssessmentId)
        {
            var assessmentToUpdate = Assessments.FirstOrDefault(x => x.MasterAssessmentId == masterAssessmentId);

            if (assessmentToUpdate != null)
            {
                assessmentToUpdate.RefreshAssessmentInstances();
            }
        }

        /// <summary>
        /// Removes the same five subscriptions made in SubscribeToMessages, each with matching type
        /// arguments and names, then runs the base cleanup.
        /// </summary>
        public override void CleanupPage()
        {
            Xamarin.Forms.MessagingCenter.Unsubscribe<QuestionAnswerVMBase>(this, "QuestionAnswerVMBase:UpdateAssessmentModifiedDate");
            Xamarin.Forms.MessagingCenter.Unsubscribe<QuestionGroupListVM, SurveyDTO>(this, "QuestionGroupListVM:UpdateSurveyTabSurveyListItem");
            Xamarin.Forms.MessagingCenter.Unsubscribe<AssessmentInstanceLandingPageVM, int>(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentListItem");
            Xamarin.Forms.MessagingCenter.Unsubscribe<AssessmentInstanceLandingPageVM, int>(this, "AssessmentInstanceLandingPageVM:UpateAssessmentInstanceId");
            Xamarin.Forms.MessagingCenter.Unsubscribe<AssessmentInstanceModuleContentListItemVM, AssessmentSurveyModuleContentDTO>(this, "AssessmentInstanceModuleContentListItemVM:UpdateAssessmentParameter");
            base.CleanupPage();
        }
    }
}
