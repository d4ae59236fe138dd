/*
 * Drives the landing page for one assessment instance. It shows a New, Active or Completed status
 * and decides whether completing is allowed. It completes the instance either through the online
 * unit of work or, when offline, by stamping a local SQLite row for later sync. Module list items
 * can switch completion on or off through MessagingCenter. Leaving the page can itself trigger the
 * completion prompt.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.ViewModel.Stores;
using System.Linq;
using TelviVo.DataModel.MobileEntities;

namespace TelviVo.ViewModel
{
    public class AssessmentInstanceLandingPageVM : ViewModelBase
    {
        private bool _assessmentIsActive;
        private string _assessmentStatusMessage;
        private bool _completeEnabled;
        private string _message;

        public bool AssessmentIsActive
        {
            get
            {
                return _assessmentIsActive;
            }
            set
            {
                _assessmentIsActive = value;
                NotifyPropertyChanged(nameof(AssessmentIsActive));
            }
        }

        public string AssessmentName { get; set; }
        public string AssessmentStatusMessage
        {
            get
            {
                return _assessmentStatusMessage;
            }
            set
            {
                _assessmentStatusMessage = value;
                NotifyPropertyChanged(nameof(AssessmentStatusMessage));
            }
        }

        public bool CompleteEnabled
        {
            get
            {
                return _completeEnabled;
            }
            set
            {
                _completeEnabled = value;
                NotifyPropertyChanged(nameof(CompleteEnabled));
            }
        }

        public AssessmentStore AssessmentStore { get; set; }

        public ICommand CompleteAssessmentInstanceCommand
        {
            get { return new Command(CompleteAssessmentInstance); }
        }

        public ICommand DeleteAssessmentInstanceCommand
        {
            get
            {
                return new Command(DeleteAssessmentInstance);
            }
        }

        public AssessmentInstanceLandingPageVM(AssessmentStore assessmentStore)
        {
            // Subscribes before the store is set; the matching unsubscribe runs only at the end of
            // CleanupPage.
            SubscribeToMessages();
            AssessmentStore = assessmentStore;
            AssessmentName = AssessmentStore.AssessmentInstanceContentDto.Assessment.Assessment.Name;

            UpdateAssessmentStatusMessage();

            // Completing is allowed when there are no surveys, or when every survey can complete,
            // every survey has all its required questions answered, and the instance is not yet
            // completed. A Completed of null or DateTimeOffset.MinValue counts as not completed.
            // Example: two surveys, one with an unanswered required question, give false.
            CompleteEnabled = (AssessmentStore.SurveyStores.Count == 0) ||
                (
                    !AssessmentStore.SurveyStores.Any(x => !x.Value.CanComplete) &&
                    !AssessmentStore.SurveyStores.Any(x => !x.Value.HasAllRequiredQuestionActiveAndCompleteHaveValue()) &&
                    (AssessmentStore.AssessmentInstanceContentDto.Completed.HasValue ?
                        AssessmentStore.AssessmentInstanceContentDto.Completed == DateTimeOffset.MinValue :
                        true)
                );

            MessagingCenter.Send(this, "AssessmentInstanceLandingPageVM:UpateAssessmentInstanceId", assessmentStore.AssessmentInstanceId);
        }

        private void SubscribeToMessages()
        {
            MessagingCenter.Subscribe<AssessmentInstanceModuleContentListItemVM, bool>(this, "AssessmentInstanceModuleContentListItemVM:UpdateCompleteEnabled", SetCompleteEnabled);
        }

        private void UnsubscribeFromMessages()
        {
            MessagingCenter.Unsubscribe<AssessmentInstanceModuleContentListItemVM, bool>(this, "AssessmentInstanceModuleContentListItemVM:UpdateCompleteEnabled");
        }

        private void SetCompleteEnabled(object sender, bool value)
        {
            CompleteEnabled = value;
        }

        public override void CleanupPage()
        {
            AssessmentStore.Cleanup();
            // .Value requires the master assessment id to be set; the message lets the assessment
            // list refresh this item.
            MessagingCenter.Send(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentListItem",
                                     AssessmentStore.AssessmentInstanceContentDto.Assessment.Assessment.MasterAssessmentId.Value);

            // When completing is allowed but the instance is not yet completed, leaving the page
            // offers completion with its own prompt text. _cleanupCalled tells
            // CompleteAssessmentInstance not to pop a page that is already being left.
            if (CompleteEnabled)
            {
                _cleanupCalled = true;
                if (!(AssessmentStore.AssessmentInstanceContentDto.Completed.HasValue && AssessmentStore.AssessmentInstanceContentDto.Completed != DateTimeOffset.MinValue))
                {
                    _message = "You are able to complete this Assessment. Do you want to continue?";
                    Task.Run(() =>
                    {
                        CompleteAssessmentInstance();
                        // Resets the prompt so later completions show the default question.
                        _message = null;
                    });
                }
            }

            base.CleanupPage();
            UnsubscribeFromMessages();
        }

        private void UpdateAssessmentStatusMessage()
        {
            // Both ids at zero means the instance exists neither on the server nor locally yet.
            if ((AssessmentStore.AssessmentInstanceId == 0) && (AssessmentStore.LocalAssessmentInstanceId == 0))
            {
                AssessmentStatusMessage = "New";
                return;
            }

            // Only a Completed later than MinValue counts as completed; null or MinValue leaves
            // the status Active.
            if (AssessmentStore.AssessmentInstanceContentDto.Completed.HasValue && AssessmentStore.AssessmentInstanceContentDto.Completed > DateTimeOffset.MinValue)
            {
                AssessmentStatusMessage = "Completed";
                return;
            }

            AssessmentStatusMessage = "Active";
        }

        private async void CompleteAssessmentInstance()
        {
            // _message, when CleanupPage has set it, replaces the default confirmation text; the
            // method stops if the dialog returns false.
            if (!await DialogService.PresentOKCancelAlert("Complete Assessment", _message == null ? "Are you sure you want to complete this Assessment?" : _message, "Cancel", "Ok"))
                return;

            // The save runs on a worker task behind a non-cancelable loading indicator, which is
            // hidden before the result is returned.
            var result = await Task.Run(() =>
            {
                DialogService.ShowLoading("Completing Survey Instance", "Please Wait", false);

                var retVal = false;
                // Online path: an id of zero means the server has no instance yet, so one is
                // created already completed, and success means a positive returned id; otherwise
                // the existing server instance is completed.
                if (UoW.Admins.ConnectedToNetwork())
                {
                    if (AssessmentStore.AssessmentInstanceId == 0)
                    {
                        AssessmentStore.AssessmentInstanceId = UoW.AssessmentInstances.Add(new AssessmentInstanceDTO
                        {
                            AssessmentId = AssessmentStore.AssessmentInstanceContentDto.AssessmentId,
                            ModuleContentId = AssessmentStore.AssessmentInstanceContentDto.ModuleContentId,
                            Completed = DateTimeOffset.Now,
                            CompletedByUserId = SqlUoW.Sessions.UserGroupId
                        });
                        retVal = AssessmentStore.AssessmentInstanceId > 0;
                    }
                    else
                    {
                        retVal = UoW.AssessmentInstances.Complete(AssessmentStore.AssessmentInstanceId);
                    }
                }
                else
                {
                    // Offline path: the local row is looked up by its local id and created from
                    // the content DTO if missing. It is then stamped completed, flagged for sync
                    // and given the serialized DTO as its data, and this branch always reports
                    // success.
                    var assessmentInstance = SqlUoW.AssessmentInstances.GetById<SQLiteAccess.Tables.AssessmentInstance>(AssessmentStore.LocalAssessmentInstanceId);
                    if (assessmentInstance == null)
                    {
                        AssessmentStore.LocalAssessmentInstanceId = SqlUoW.AssessmentInstances.AddAssessmentInstance(AssessmentStore.AssessmentInstanceContentDto);
                        assessmentInstance = SqlUoW.AssessmentInstances.GetById<SQLiteAccess.Tables.AssessmentInstance>(AssessmentStore.LocalAssessmentInstanceId);
                    }

                    assessmentInstance.Completed = DateTimeOffset.Now;
                    assessmentInstance.CompletedByUserId = SqlUoW.Sessions.UserGroupId;
                    assessmentInstance.DoSync = true;
                    assessmentInstance.Data = JsonConvert.SerializeObject(AssessmentStore.AssessmentInstanceContentDto);
                    SqlUoW.AssessmentInstances.Update(assessmentInstance);

                    retVal = true;
                }

                Task.Delay(250);
                // Called with true whatever retVal is, so completion stays enabled afterwards.
                SetCompleteEnabled(this, true);
                DialogService.HideLoading();
                return retVal;
            });

            if (!result)
            {
                DialogService.PresentOKAlert("Complete Assessment Failed", "An error occurred while completing the assessment, please try again.", "Ok");
            }
            else
            {
                // A completion started from CleanupPage does not navigate, since the page is
                // already closing; both paths announce the update to listeners.
                if (!_cleanupCalled)
                {
                    MessagingCenter.Send(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentInstance");
                    await NavigationService.PopAsync();
                }
                else
                {
                    MessagingCenter.Send(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentInstance");
                    await Task.Delay(500);
                }

            }
            // Reset so the next completion started from the button pops the page again.
            _cleanupCalled = false;
        }

        private void DeleteAssessmentInstance()
        {
        }

        /// <summary>
        /// Set by CleanupPage, read and cleared by CompleteAssessmentInstance.
        /// </summary>
        private bool _cleanupCalled = false;
    }
}
