/*
 * Lists the survey instances of one master survey within one module content item, loads them on a
 * background task, and lets the user sort them, open one, or start a new one. Construction
 * subscribes to two MessagingCenter messages and then starts the first load. An update message
 * reloads the whole list, and a delete message removes the matching row; CleanupPage removes both
 * subscriptions. Editing and adding each build a SurveyStore and push a QuestionGroupListVM behind
 * a loading dialog, sending failures to App Center Crashes and the local log. The sort direction
 * is kept in a field so that every reload reapplies the user's last choice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.ViewModel.Stores;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Carries one validity flag to handlers of IsValidChangedEventHandler.
    /// </summary>
    public class IsValidEventArgs : EventArgs
    {
        public bool IsValid { get; set; }
    }

    public delegate void IsValidChangedEventHandler(object sender, IsValidEventArgs e);

    public class SurveyInstanceListVM : ViewModelBase
    {
        bool _loadingInstances;
        string _message;
        /// <summary>
        /// Starts true in the constructor and is updated by every sort, so LoadSurveyInstances,
        /// which rebuilds the collection on each reload, keeps the order the user last picked.
        /// </summary>
        bool _listInDescendingOrder { get; set; }

        /// <summary>
        /// Both ids are set once at construction and scope every query here: instance paging,
        /// permission lookup, last-completed lookups and the module content used for the create
        /// title.
        /// </summary>
        private readonly int _masterSurveyId;
        private readonly int _moduleContentId;

        public bool LoadingInstances
        {
            get { return _loadingInstances; }
            set
            {
                _loadingInstances = value;
                NotifyPropertyChanged(nameof(LoadingInstances));
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Queried from SqlUoW on every read rather than cached; it is false when no permission row
        /// exists for the master survey or its Create flag is false.
        /// </summary>
        public bool CanCreate
        {
            get
            {
                var surveyPermission = SqlUoW.SurveyPermissions.GetBySurveyId(_masterSurveyId);

                return surveyPermission?.Create ?? false;
            }
        }


        ObservableCollection<SurveyInstanceListItemVM> _surveyInstances;

        /// <summary>
        /// Loading and sorting replace the collection as a whole and raise change notification;
        /// only the delete handler changes it in place.
        /// </summary>
        public ObservableCollection<SurveyInstanceListItemVM> SurveyInstances
        {
            get { return _surveyInstances; }
            set
            {
                _surveyInstances = value;
                NotifyPropertyChanged(nameof(SurveyInstances));
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SurveyInstanceListVM(int masterSurveyId, int moduleContentId)
        {
            _masterSurveyId = masterSurveyId;
            _moduleContentId = moduleContentId;

            //Default to sorting descending
            _listInDescendingOrder = true;

            // From here on the instance receives both messages until CleanupPage unsubscribes the
            // same keys.
            SubscribeToMessages();

            // Not awaited, so the constructor returns before any instances arrive;
            // LoadingInstances and Message report progress in the meantime.
            LoadSurveyInstances();
        }

        private void SubscribeToMessages()
        {
            // The DTO payload is ignored by the handler; any update from the question group screen
            // triggers a full reload.
            MessagingCenter.Subscribe<QuestionGroupListVM, MobileSurveyInstanceDTO>(this, "QuestionGroupListVM:UpdateSurveyInstanceListItem", UpdateSurveyInstanceListItem);
            // The payload is a survey instance id, matched against
            // SurveyInstanceInfo.SurveyInstanceId when removing.
            MessagingCenter.Subscribe<Stores.SurveyStore, int>(this, "SurveyStore:SurveyInstanceDeleted", RemoveDeletedSurveyInstanceFromList);
        }

        /// <summary>
        /// Load Survey Instances
        /// </summary>
        private async void LoadSurveyInstances()
        {
            try
            {
                Message = "Loading Surveys";
                LoadingInstances = true;

                await Task.Run(async () =>
                {
                    // Fetches page 1 with a page size of 1000 for this master survey and module
                    // content.
                    var surveyInstances =
                        await UoW.SurveyInstances.GetSurveyInstancesByPage(_masterSurveyId, _moduleContentId, 1, 1000,
                            false);

                    // Ensure that the surveyInstance list is not null
                    if (surveyInstances != null)
                    {

                        // Each item resolves the last modifier's name through SqlUoW.Users, with
                        // "Unknown" when no user is found, and formats Modified as local time. An
                        // instance counts as active when Completed is null or
                        // DateTimeOffset.MinValue, so one that was never finished opens in the
                        // active path of EditSurveyInstance.
                        SurveyInstances = new ObservableCollection<SurveyInstanceListItemVM>(surveyInstances.Select(x =>
                            new SurveyInstanceListItemVM()
                            {
                                LastModifiedByUserName = SqlUoW.Users.GetByUserGroupId(
                                        x.LastModifiedByUserId)
                                    ?.Name ?? "Unknown",

                                LastModifiedDate = DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(x.Modified.UtcDateTime).ToString(DateTimeConverter.DateTimeOffSetConversion()),
                                IsActive = x.Completed == null || x.Completed == DateTimeOffset.MinValue,
                                MasterSurveyId = _masterSurveyId,
                                SurveyInstanceInfo = x

                            }));

                        // Initially sort list in DESC order
                        SortByModifiedDate(_listInDescendingOrder);
                    }
                });




            }
            catch (Exception ex)
            {
                // Failures go to both App Center Crashes and the local log; no alert is shown for
                // a failed load.
                var properties = new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyInstanceListVM method LoadSurveyInstances." } };

                Crashes.TrackError(ex, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in SurveyInstanceListVM method LoadSurveyInstances.",
                    Ex = ex
                });
            }
            finally
            {
                // An empty collection shows "No Surveys Found."; a null one, as when the first
                // load returned null or threw, clears the message, because null == 0 is false.
                Message = SurveyInstances?.Count == 0 ? "No Surveys Found." : "";
                LoadingInstances = false;
            }
        }

        /// <summary>
        /// Sort Surveys dialog command.
        /// </summary>
        /// <value>The sort dialog command.</value>
        public System.Windows.Input.ICommand ShowSortDialogCommand => new Command(ShowSortDialog);

        /// <summary>
        /// Edit Survey Instance command.
        /// </summary>
        /// <value>The edit instance command.</value>
        public System.Windows.Input.ICommand EditInstanceCommand => new Command<SurveyInstanceListItemVM>(EditSurveyInstance);
        /// <summary>
        /// Each read of these command properties creates a new Command instance.
        /// </summary>
        public System.Windows.Input.ICommand AddInstanceCommand => new Command(AddSurveyInstance);

        /// <summary>
        /// Navigates to the QuestionGroupListVM of the selected Survey in edit mode.
        /// </summary>
        /// <param name="surveyInstance">Survey instance.</param>
        private async void EditSurveyInstance(SurveyInstanceListItemVM surveyInstance)
        {
            try
            {
                // The dialog opened here is closed in finally whether navigation succeeds or
                // throws.
                NotificationService.DialogService.ShowLoading("Preparing Survey", "Please Wait", false);

                await Task.Run(async () =>
                {
                    // Uses the survey version the instance was created from, not the most recent
                    // published one that AddSurveyInstance loads.
                    var hydratedSurvey =
                        await UoW.Surveys.GetHydratedSurvey(surveyInstance.SurveyInstanceInfo.SurveyId);

                    SurveyInstanceHydrateDTO lastCompletedInstance = null;

                    // Only an active instance fetches the last completed instance for this survey
                    // and module content; a finished one passes null to the store.
                    if (surveyInstance.IsActive)
                    {
                        //Get Last Completed Survey
                        lastCompletedInstance =
                            await UoW.SurveyInstances.GetLastCompletedSurveyInstance(hydratedSurvey.SurveyId,
                                _moduleContentId);
                    }

                    // Create QuestionGroupListVM
                    await NavigationService.PushAsync(new QuestionGroupListVM(
                        new SurveyStore(await UoW.SurveyInstances.GetHydratedSurveyInstance(surveyInstance.SurveyInstanceInfo.SurveyInstanceId, surveyInstance.SurveyInstanceInfo.LocalSurveyInstanceId), hydratedSurvey, surveyInstance.SurveyInstanceInfo.LocalSurveyInstanceId, lastCompletedInstance, false, false, 0, 0, true), false), "Take Survey: " + hydratedSurvey.Name, false);

                });

            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyListItemVM method EditSurveyInstance." } };

                Crashes.TrackError(ex, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in SurveyListItemVM method EditSurveyInstance.",
                    Ex = ex
                });
            }
            finally
            {
                // Runs after the awaited navigation or the logging in catch, so the dialog never
                // outlives the operation.
                NotificationService.DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Navigates to the QuestionGroupListVM of the selected Survey in create mode.
        /// </summary>
        private async void AddSurveyInstance()
        {
            try
            {
                NotificationService.DialogService.ShowLoading("Preparing Survey", "Please Wait", false);

                await Task.Run(async () =>
                {
                    // Get hydrated survey
                    var hydratedSurvey = await UoW.Surveys.GetMostRecentPublishedHydratedSurvey(_masterSurveyId);

                    //Get Last Completed Survey Instance
                    var lastCompletedInstance =
                        await UoW.SurveyInstances.GetLastCompletedSurveyInstance(hydratedSurvey.SurveyId,
                            _moduleContentId);

                    // A new instance starts with only its module content and survey ids; it is
                    // passed with local id 0 and true as the sixth argument, whereas the edit path
                    // passes the stored instance, its local id and false there.
                    var surveyInstanceHydrated = new SurveyInstanceHydrateDTO()
                    {
                        ModuleContentId = _moduleContentId,
                        SurveyId = hydratedSurvey.SurveyId
                    };

                    var questionGroupList = new QuestionGroupListVM(
                        new SurveyStore(surveyInstanceHydrated, hydratedSurvey, 0, lastCompletedInstance, false, true, 0, 0, false), false);

                    // Create QuestionGroupListVM
                    var moduleContentData = JsonConvert.DeserializeObject < ModuleContentHydratedDTO > (SqlUoW.ModuleContents.GetByModuleContentId(_moduleContentId).Data);
                    // The page title comes from the module content: its JSON Data is deserialized
                    // to find the module, whose primary attribute value for this content is
                    // prefixed to " Question Group".
                    var module = SqlUoW.Modules.GetHydratedModule(moduleContentData.ModuleId);
                    var moduleAttributeContentValue =
                                ModuleContentService.GetPrimaryModuleAttributeContentValue(module, moduleContentData);


                    await NavigationService.PushAsync(questionGroupList, moduleAttributeContentValue + " Question Group", false);
                });


            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyInstacneListVM method AddSurveyInstance." } };

                Crashes.TrackError(ex, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in SurveyListItemVM method AddSurveyInstance.",
                    Ex = ex
                });

                // Unlike loading and editing, a failed creation also alerts the user, asking them
                // to try again.
                NotificationService.DialogService.PresentOKAlert("Create Survey", "A problem was encountered while creating the new survey, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Cleanups the page.
        /// </summary>
        public override void CleanupPage()
        {
            // Removing both subscriptions with the same sender types and keys used in
            // SubscribeToMessages stops later messages from reaching this instance.
            base.CleanupPage();

            // Remove messages for surveys
            MessagingCenter.Unsubscribe<QuestionGroupListVM, MobileSurveyInstanceDTO>(this, "QuestionGroupListVM:UpdateSurveyInstanceListItem");
            MessagingCenter.Unsubscribe<Stores.SurveyStore, int>(this, "SurveyStore:SurveyInstanceDeleted");

        }

        /// <summary>
        /// Shows the sort dialog.
        /// </summary>
        private async void ShowSortDialog()
        {

            Message = "Sorting Surveys";

            // The returned label is matched against the two options; Cancel or any other result
            // matches no case and leaves the order unchanged.
            string selection = await NavigationService.DisplayActionSheet("Sort by", "Cancel", new[] { "Last Modified (ascending)", "Last Modified (descending)" });

            switch (selection)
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
        /// Sort by modified date.
        /// </summary>
        /// <param name="orderDesc">If set to <c>true</c> order desc.</param>
        private void SortByModifiedDate(bool orderDesc)
        {
            // Each sort builds a new ObservableCollection from the ordered items rather than
            // moving items in place.
            LoadingInstances = true;
            Message = "Sorting Instances";

            // Stored before sorting so that the next reload applies the same direction.
            _listInDescendingOrder = orderDesc;


            //Change the List<T> 
            if (orderDesc)
            {

                SurveyInstances = new ObservableCollection<SurveyInstanceListItemVM>(SurveyInstances.OrderByDescending(x => x.LastModifiedDate));

            }
            else
            {
                SurveyInstances = new ObservableCollection<SurveyInstanceListItemVM>(SurveyInstances.OrderBy(x => x.LastModifiedDate));
            }

            LoadingInstances = false;
        }

        /// <summary>
        /// Updates the survey instance list item when it's updated in the
        /// Question group list.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="mobileSurveyInstanceDto">Mobile survey instance DTO.</param>
        private void UpdateSurveyInstanceListItem(object sender, MobileSurveyInstanceDTO mobileSurveyInstanceDto)
        {
            //Rebind data to items
            LoadSurveyInstances();
        }

        /// <summary>
        /// Removes the deleted survey instance from the list
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="surveyInstanceId">The surveyInstanceId that was deleted</param>
        private void RemoveDeletedSurveyInstanceFromList(object sender, int surveyInstanceId)
        {
            // Only the first item with that id is removed; an id not in the list leaves the
            // collection unchanged.
            var removableItem = SurveyInstances.FirstOrDefault(x => x.SurveyInstanceInfo.SurveyInstanceId == surveyInstanceId);

            if (removableItem != null)
                SurveyInstances.Remove(removableItem);
        }

    }
}
