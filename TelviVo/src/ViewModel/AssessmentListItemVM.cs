/*
 * Backs one assessment row in a list: it shows the assessment's name and instance count, and opens
 * an animated panel with its most recent instances when the row is tapped. Tapping a row with no
 * instances offers to start a new one instead of expanding. Instances load in the background into
 * the shared Instances collection, with LoadingInstances set while the load runs. Add, edit and
 * see-more actions each show a loading dialog, build the next view model off the UI thread and
 * push it through NavigationService. A message from AssessmentInstanceLandingPageVM triggers a
 * reload with a fresh count; CleanupPage must run to drop that subscription.
 */
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.ViewModel.Stores;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class AssessmentListItemVM : AssessmentSurveyListItemVMBase<AssessmentInstanceListItemVM>
    {
        #region Constructors
        /// <summary>
        /// Wires every command and the message subscription, so the data constructor chains here
        /// before filling in its fields.
        /// </summary>
        public AssessmentListItemVM()
        {
            // The row owns its own panel animator; ExpandPanel on it ignores taps while a previous
            // 500 ms animation and its extra 250 ms settle time are still running.
            AnimationPanel = new AnimatedPanelVMBase() { AnimationDuration = 500 };
            AddInstanceCommand = new Command(AddAssessmentInstance);
            EditInstanceCommand = new Command<AssessmentInstanceListItemVM>(EditAssessmentInstance);
            RefreshInstancesCommand = new Command(RefreshAssessmentInstances);
            SeeMoreInstancesCommand = new Command(NavigateToAssessmentInstanceListPage);
            AssessmentSurveyTappedCommand = new Command(ExpandAssessmentInstancePanel);

            SubscribeToMessages();
        }

        #region Subscriptions

        private void SubscribeToMessages()
        {
            // Any AssessmentInstanceLandingPageVM sending this message makes every live row
            // reload, including its count, so new or edited instances show up when the user comes
            // back.
            MessagingCenter.Subscribe<AssessmentInstanceLandingPageVM>(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentInstance", UpdateAssessmentInstances);
        }

        private void UnsubscribeFromMessages()
        {
            MessagingCenter.Unsubscribe<AssessmentInstanceLandingPageVM>(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentInstance");
        }

        #endregion

        /// <summary>
        /// A null DTO leaves Name null, MasterAssessmentId 0 and InstanceCount 0, so a tap on such
        /// a row always leads to the no-instances dialog.
        /// </summary>
        public AssessmentListItemVM(AssessmentNameWithInstanceCountDTO assessmentInfo, int moduleContentId) : this()
        {
            ModuleContentId = moduleContentId;

            if (assessmentInfo != null)
            {
                Name = assessmentInfo.Name;
                MasterAssessmentId = assessmentInfo.MasterAssessmentId;
                InstanceCount = assessmentInfo.AssessmentInstanceCount;
            }
        }

        #endregion

        #region Properties
        public int MasterAssessmentId { get; set; }
        #endregion

        #region Class Methods
        private void UpdateAssessmentInstances(object sender)
        {
            LoadAssessmentInstances(updateInstanceCount: true);
        }

        /// <summary>
        /// Sets LoadingInstances for the whole run and clears it in finally, so an exception from
        /// the data layer still ends the loading state after it is tracked and logged.
        /// </summary>
        private async void LoadAssessmentInstances(bool updateInstanceCount = false)
        {
            try
            {
                LoadingInstances = true;
                await Task.Run(async () =>
                {
                    // Reloads the counts for the whole module and keeps only the entry whose
                    // MasterAssessmentId matches; if none matches, InstanceCount keeps its old
                    // value.
                    if (updateInstanceCount)
                    {
                        var moduleInfo = await UoW.AssessmentInstances.GetAssessmentsWithAssessmentInstanceCount(ModuleContentId);
                        var moduleInfoForAssessment = moduleInfo.FirstOrDefault(x => x.MasterAssessmentId == MasterAssessmentId);
                        if (moduleInfoForAssessment != null)
                        {
                            InstanceCount = moduleInfoForAssessment.AssessmentInstanceCount;
                        }
                    }

                    var instances = await UoW.AssessmentInstances.GetAssessmentInstancesByPage(MasterAssessmentId, ModuleContentId, 1, 3, false);
                    // A null result leaves the previous Instances untouched; otherwise the
                    // collection is replaced whole, so bindings see one Instances change rather
                    // than one per item.
                    if (instances != null)
                    {
                        // IsActive is true when Completed is null or equal to
                        // DateTimeOffset.MinValue, and false for any real completion time; a user
                        // lookup that returns null shows the name "Unknown".
                        Instances = new ObservableCollection<AssessmentInstanceListItemVM>(instances.Select(x => new AssessmentInstanceListItemVM()
                        {
                            LastModifiedByUserName = SqlUoW.Users.GetByUserGroupId(x.LastModifiedByUserId)?.Name ?? "Unknown",
                            LastModifiedDate = DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(x.Modified.UtcDateTime).ToString(DateTimeConverter.DateTimeOffSetConversion()),
                            IsActive = x.Completed != null ? x.Completed == DateTimeOffset.MinValue : true,
                            MasterAssessmentId = MasterAssessmentId,
                            AssessmentInstanceInfo = x
                        }));
                    }
                });
            }
            catch (Exception x)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in AssessmentInstanceListItemVM method LoadAssessmentInstances."}
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in AssessmentInstanceListItemVM method LoadAssessmentInstances.",
                    Ex = x
                });
            }
            finally
            {
                LoadingInstances = false;
            }
        }

        private async void AddAssessmentInstance()
        {
            try
            {
                // The loading dialog is hidden in finally, so it closes whether navigation
                // succeeded or an alert had to be shown.
                NotificationService.DialogService.ShowLoading("Preparing Assessment", "Please Wait", false);
                
                await Task.Run(async () =>
                {
                    var dummyAssessmentInstanceData = await UoW.AssessmentInstances.GetNewAssessmentInstanceContentDto(MasterAssessmentId, ModuleContentId);

                    // The second argument is 0 here, whereas editing passes the instance's
                    // LocalAssessmentInstanceId.
                    AssessmentStore storeAssessment = new AssessmentStore(dummyAssessmentInstanceData, 0);

                    AssessmentInstanceLandingPageVM assessmentInstanceLandingPageVM = new AssessmentInstanceLandingPageVM(storeAssessment);
                    // The null-conditional chain means a missing assessment name gives the title
                    // "Take Assessment: " rather than an exception.
                    await NavigationService.PushAsync(assessmentInstanceLandingPageVM, "Take Assessment: " + dummyAssessmentInstanceData?.Assessment?.Assessment?.Name, false);

                });
            }
            catch (Exception x)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in AssessmentInstanceListItemVM method AddAssessmentInstance."}
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in AssessmentInstanceListItemVM method AddAssessmentInstance.",
                    Ex = x
                });

                NotificationService.DialogService.PresentOKAlert("Create Assessment", "A problem was encountered while creating the new assessment, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        private async void EditAssessmentInstance(AssessmentInstanceListItemVM assessmentInstance)
        {
            try
            {
                NotificationService.DialogService.ShowLoading("Preparing Assessment", "Please Wait", false);

                await Task.Run(async () =>
                {
                    // Needs a non-null argument with AssessmentInstanceInfo set; otherwise the
                    // resulting exception is caught, logged and shown as the edit alert.
                    var dummyAssessmentInstanceData = await UoW.AssessmentInstances.GetHydratedAssessmentInstance(assessmentInstance.AssessmentInstanceInfo.AssessmentInstanceId, assessmentInstance.AssessmentInstanceInfo.LocalAssessmentInstanceId);

                    AssessmentStore storeAssessment = new AssessmentStore(dummyAssessmentInstanceData, assessmentInstance.AssessmentInstanceInfo.LocalAssessmentInstanceId);

                    AssessmentInstanceLandingPageVM assessmentInstanceLandingPageVM = new AssessmentInstanceLandingPageVM(storeAssessment);
                    await NavigationService.PushAsync(assessmentInstanceLandingPageVM, "Take Assessment: " + dummyAssessmentInstanceData?.Assessment?.Assessment?.Name, false);

                });
            }
            catch (Exception x)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in AssessmentInstanceListItemVM method EditAssessmentInstance."}
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in AssessmentInstanceListItemVM method EditAssessmentInstance.",
                    Ex = x
                });

                NotificationService.DialogService.PresentOKAlert("Edit Assessment", "A problem was encountered while preparing the assessment, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        private async void NavigateToAssessmentInstanceListPage()
        {
            try
            {
                NotificationService.DialogService.ShowLoading("Loading...", "Please Wait", false);
                await Task.Run(async () =>
                {
                    // Passes this row's AddInstanceCommand into the list page, so adding from
                    // there runs AddAssessmentInstance with this row's ids.
                    await NavigationService.PushAsync(new AssessmentInstancesListPageVM(MasterAssessmentId, ModuleContentId) { AddInstanceCommand = AddInstanceCommand }, Name, false);
                });

            }
            catch (Exception x)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in AssessmentListItemVM method NavigateToAssessmentInstanceListPage."}
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in AssessmentListItemVM method NavigateToAssessmentInstanceListPage.",
                    Ex = x
                });

                NotificationService.DialogService.PresentOKAlert("View Assessments", "A problem was encountered while preparing the assessments list, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Always reloads with a fresh count, unlike a first expand, which skips the count query.
        /// </summary>
        public void RefreshAssessmentInstances()
        {
            Task.Run(() =>
            {
                LoadAssessmentInstances(updateInstanceCount: true);
            });
        }

        private async void DisplayNoAssessmentInstancesFoundDialog()
        {
            try
            {
                var result = await TelviVo.Services.NotificationService.DialogService.PresentOKCancelAlert("No Assessments Found", "There are no instances of this assessment. Do you want to start a new assessment?", "Cancel", "+ New Assessment");
                // Only a true result from the alert starts a new assessment, which then goes
                // through AddAssessmentInstance with its own loading dialog and error handling.
                if (result)
                {
                    AddAssessmentInstance();
                }
            }
            catch (Exception x)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in AssessmentListItemVM method DisplayNoAssessmentInstancesFoundDialog."}
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Ex = x,
                    Message = "Exception in AssessmentListItemVM method DisplayNoAssessmentInstancesFoundDialog."
                });
            }
        }

        /// <summary>
        /// The target height is chosen before the toggle: an expanded panel goes to 0 and a
        /// collapsed one to 225. For example, InstanceCount 0 while collapsed shows the dialog,
        /// while InstanceCount 3 while collapsed sets 225, loads instances and expands.
        /// </summary>
        private void ExpandAssessmentInstancePanel()
        {
            AnimationPanel.PanelHeight = AnimationPanel.PanelIsExpanded ? 0 : 225;
            AnimationPanel.CanExpandPanel = InstanceCount > 0;

            if (AnimationPanel.CanExpandPanel == false && AnimationPanel.PanelIsExpanded == false)
            {
                DisplayNoAssessmentInstancesFoundDialog();
            }
            else
            {
                // Instances are fetched only the first time the panel opens; later expands reuse
                // the list until a refresh or message reloads it.
                if (Instances == null)
                {
                    Task.Run(() =>
                    {
                        LoadAssessmentInstances(updateInstanceCount: false);
                    });
                }

                // ExpandPanel still runs when the count has dropped to 0 but the panel is open,
                // because AnimatedPanelVMBase allows collapsing an expanded panel even when
                // CanExpandPanel is false.
                AnimationPanel.ExpandPanel();
            }
        }

        public override void CleanupPage()
        {
            base.CleanupPage();
            // Without this the MessagingCenter subscription made in the constructor stays
            // registered for this instance.
            UnsubscribeFromMessages();
        }

        #endregion
    }
}
