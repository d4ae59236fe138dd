/*
 * Represents one module content row within an assessment, with one survey list item per available
 * survey and a survey store for each existing survey instance. The constructor fills a static
 * store dictionary keyed by module content and survey, broadcasts that dictionary, works out
 * whether the assessment can be completed, starts loading the list items in the background, and
 * then subscribes to messages from QuestionGroupListVM. Tapping a survey either opens its
 * registered store or builds a new store, and then pushes a question group page. Incoming messages
 * refresh one list item or recompute completion. CleanupPage clears the shared dictionary and
 * drops the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel.Stores;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class AssessmentInstanceModuleContentListItemVM : ViewModelBase
    {
        #region "Properties"
        private bool _loadingAssessmentSurveyInstances;
        private ObservableCollection<AssessmentInstanceSurveyInstanceListItemVM> _surveyInstanceListItems;
        private bool _completeEnabled;
        /// <summary>
        /// Static, so every instance of this view model reads and writes the same stores. Keys from
        /// different module contents coexist, and clearing it in one instance clears it for all of
        /// them.
        /// </summary>
        private static Dictionary<StoreKey, SurveyStore> _surveyStores;
        public int AssessmentInstanceId { get; set; }

        public int LocalAssessmentInstanceId { get; set; }

        public string PrimaryModuleAttributeContentValue { get; set; }

        public int ModuleContentId { get; set; }

        public bool LoadingAssessmentSurveyInstances
        {
            get { return _loadingAssessmentSurveyInstances; }
            set
            {
                _loadingAssessmentSurveyInstances = value;
                NotifyPropertyChanged("LoadingAssessmentSurveyInstances");
            }
        }

        /// <summary>
        /// Holds only the surveys that already have an instance. Surveys below drives which list
        /// items exist.
        /// </summary>
        public List<SurveyInstanceDTO> SurveyInstances { get; set; }

        public List<SurveyDTO> Surveys { get; set; }

        public ObservableCollection<AssessmentInstanceSurveyInstanceListItemVM> SurveyInstanceListItems
        {
            get { return _surveyInstanceListItems; }
            set
            {
                _surveyInstanceListItems = value;
                NotifyPropertyChanged("SurveyInstanceListItems");
            }
        }

        /// <summary>
        /// The getter builds a new Command on every read. The command parameter is the tapped
        /// survey's id.
        /// </summary>
        public ICommand SurveyTappedCommand => new Command<int>(SurveySelected);

        public bool CompleteEnabled
        {
            get { return _completeEnabled; }
            set
            {
                _completeEnabled = value;
                NotifyPropertyChanged("CompleteEnabled");
            }
        }

        /// <summary>
        /// Creates the dictionary on first use. After CleanupPage sets the field to null, the next
        /// read starts again from an empty dictionary.
        /// </summary>
        private static Dictionary<StoreKey, SurveyStore> SurveyStores
        {
            get
            {
                return _surveyStores ?? (_surveyStores = new Dictionary<StoreKey, SurveyStore>());
            }
        }
        #endregion

        #region "Constructors"
        /// <summary>
        /// The order of the steps matters. The ids must be assigned before the AddStore loop,
        /// because AddStore reads ModuleContentId, AssessmentInstanceId and
        /// LocalAssessmentInstanceId. The stores must exist before SetComplete, which judges
        /// completion from them.
        /// </summary>
        public AssessmentInstanceModuleContentListItemVM(ModuleModuleAssessmentHierarchyMobileDTO moduleContent,
            List<SurveyInstanceDTO> surveyInstances,
            List<SurveyDTO> surveys,
            int assessmentInstanceId,
            int localAssessmentInstanceId = 0)
        {
            PrimaryModuleAttributeContentValue = moduleContent.DisplayName;
            ModuleContentId = moduleContent.ModuleContentId;
            SurveyInstances = surveyInstances;
            Surveys = surveys;
            AssessmentInstanceId = assessmentInstanceId;
            LocalAssessmentInstanceId = localAssessmentInstanceId;

            // AddStore blocks on each data call, so the constructor does not return until every
            // existing instance has a store.
            foreach (var surveyInstance in SurveyInstances)
            {
                AddStore(surveyInstance);
            }

            // Sends the dictionary object itself, so receivers hold the same reference and also
            // see the stores added later by AddSurveyInstance.
            MessagingCenter.Send(this, "AssessmentInstanceModuleContentListItemVM:SaveStoreDictionary", SurveyStores);

            SetComplete(this);

            // This is an async void method, so the constructor returns before the list items
            // exist. LoadingAssessmentSurveyInstances stays true until they are built or the build
            // fails.
            CreateAssessmentInstanceSurveyInstanceListItems();

            SubscribeToMessages();
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Because the store dictionary is static, nulling it here also discards the stores seen by
        /// any other live instance.
        /// </summary>
        public override void CleanupPage()
        {
            base.CleanupPage();
            _surveyStores = null;
            UnsubscribeFromMessages();
        }

        private void SubscribeToMessages()
        {
            MessagingCenter.Subscribe<QuestionGroupListVM, MobileSurveyInstanceDTO>(this, "QuestionGroupListVM:UpdateAssessmentSurveyInstance", UpdateAssessmentSurveyInstance);
            MessagingCenter.Subscribe<QuestionGroupListVM>(this, "QuestionGroupListVM:RefreshCompleteAssessment", SetComplete);
        }

        private void UnsubscribeFromMessages()
        {
            MessagingCenter.Unsubscribe<QuestionGroupListVM, MobileSurveyInstanceDTO>(this, "QuestionGroupListVM:UpdateAssessmentSurveyInstance");
            MessagingCenter.Unsubscribe<QuestionGroupListVM>(this, "QuestionGroupListVM:RefreshCompleteAssessment");
        }

        /// <summary>
        /// Enables completion when there are no stores. Otherwise it requires three things: every
        /// store can complete, every store has values for all active required questions, and a
        /// local assessment row exists that is not yet completed. For example, with two stores
        /// where one has CanComplete false, the result is false whatever the local row holds.
        /// </summary>
        private void SetComplete(object sender)
        {
            var surveyStoreList = SurveyStores.Select(x => x.Value).ToList();

            if (surveyStoreList == null || surveyStoreList.Count == 0)
            {
                // With no stores, completion is enabled without looking up the local assessment
                // row at all.
                CompleteEnabled = true;
            }
            else
            {
                // Looked up by the server AssessmentInstanceId. If no local row is found,
                // completion is disabled even when every store is ready.
                var localCopy = SqlUoW.AssessmentInstances.GetByAssessmentInstanceId(AssessmentInstanceId);


                // A null Completed value and DateTimeOffset.MinValue both count as not completed.
                CompleteEnabled = !surveyStoreList.Any(x => !x.CanComplete) && 
                                                !surveyStoreList.Any(x => !x.HasAllRequiredQuestionActiveAndCompleteHaveValue()) &&
                                                (localCopy != null && (localCopy.Completed == null || localCopy.Completed == DateTimeOffset.MinValue));
            }

            // Broadcasts the result so listeners can mirror the flag. This runs both from the
            // constructor and on each refresh message.
            MessagingCenter.Send(this, "AssessmentInstanceModuleContentListItemVM:UpdateCompleteEnabled", CompleteEnabled);
        }

        /// <summary>
        /// Every subscribed row receives each update message. The ModuleContentId check lets only
        /// the matching row act; for example, a message for module content 7 is ignored by the row
        /// for module content 12.
        /// </summary>
        private void UpdateAssessmentSurveyInstance(object sender, MobileSurveyInstanceDTO surveyInstance)
        {
            Task.Run(() =>
            {
                if (surveyInstance.ModuleContentId == ModuleContentId)
                {
                    // The row is matched by SurveyId alone, because within one module content each
                    // survey has a single list item.
                    AssessmentInstanceSurveyInstanceListItemVM editedListItem =
                    SurveyInstanceListItems.FirstOrDefault(x => x.SurveyId == surveyInstance.SurveyId);

                    if (editedListItem != null)
                    {
                        // Reloads the instance by its server id and local id, passing 0 as the
                        // local id when the message carries none. The call blocks on the
                        // background task.
                        var newInstance = UoW.SurveyInstances.GetHydratedSurveyInstance(surveyInstance.SurveyInstanceId,
                            surveyInstance.LocalSurveyInstanceId.HasValue ? surveyInstance.LocalSurveyInstanceId.Value : 0).Result;

                        editedListItem.SurveyInstance = newInstance;
                        // Updates the item's displayed values after replacing its instance.
                        editedListItem.UpdateSurveyInstanceDisplayValues();
                    }
                }
            });
        }

        /// <summary>
        /// Builds one list item per entry in Surveys, in that order, whether or not the survey
        /// already has an instance. Surveys without one are hydrated with an instance id of 0.
        /// </summary>
        private async void CreateAssessmentInstanceSurveyInstanceListItems()
        {
            try
            {
                LoadingAssessmentSurveyInstances = true;
                await Task.Run(async () =>
                {
                    var instances = new List<AssessmentInstanceSurveyInstanceListItemVM>();

                    foreach (var survey in Surveys)
                    {
                        var surveyInstance = SurveyInstances.FirstOrDefault(x => x.SurveyId == survey.SurveyId);
                        // Takes the SurveyInstanceId of the first instance that matches the
                        // survey, or 0 when there is none.
                        var localSurveyInstanceId = surveyInstance?.SurveyInstanceId ?? 0;
                        var surveyInstanceHydrate = await UoW.SurveyInstances.GetHydratedSurveyInstanceForAssessment(survey.SurveyId, localSurveyInstanceId, ModuleContentId, AssessmentInstanceId, LocalAssessmentInstanceId);

                        instances.Add(new AssessmentInstanceSurveyInstanceListItemVM(survey, surveyInstanceHydrate));
                    }

                    // Assigns the finished collection in one step, so the bound list gets a single
                    // change notification instead of one per item.
                    SurveyInstanceListItems = new ObservableCollection<AssessmentInstanceSurveyInstanceListItemVM>(instances);
                });
            }
            catch (Exception ex)
            {
                // Any failure while building the list is reported and logged. The list then stays
                // as it was before the call, which is null on first load.
                var analyticsProperties = new Dictionary<string, string>
                    {
                        { "Analytics Message", "Exception in AssessmentInstanceModuleContentListItemVM method CreateAssessmentInstanceSurveyInstanceListItems." }
                    };
                
                Crashes.TrackError(ex, analyticsProperties);
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstanceModuleContentListItemVM method CreateAssessmentInstanceSurveyInstanceListItems.", Ex = ex });
            }
            finally
            {
                // Clears the loading flag on success and on failure alike, so the busy indicator
                // never stays on.
                LoadingAssessmentSurveyInstances = false;
            }
        }

        /// <summary>
        /// Opens the existing instance when the tapped survey's item has one. In every other case
        /// it starts a new instance, including when no list item matches the id.
        /// </summary>
        private void SurveySelected(int surveyId)
        {
            var listItem = SurveyInstanceListItems.FirstOrDefault(x => x.SurveyId == surveyId);

            if (listItem != null && listItem.SurveyInstance != null)
            {
                EditSurveyInstance(listItem.SurveyInstance);
            }
            else
            {
                AddSurveyInstance(surveyId);
            }
        }

        /// <summary>
        /// Registers a hydrated store for one existing instance. The key uses the instance's own
        /// ModuleContentId and SurveyId, while the previous-instance and local-row lookups use this
        /// row's ModuleContentId.
        /// </summary>
        private void AddStore(SurveyInstanceDTO surveyInstance)
        {
            var key = new StoreKey()
            {
                ModuleContentId = surveyInstance.ModuleContentId,
                SurveyId = surveyInstance.SurveyId
            };

            // Removing an existing entry first lets Dictionary.Add below succeed instead of
            // throwing on a duplicate key. A later instance for the same key therefore replaces
            // the earlier store.
            if (SurveyStores.Any(x => x.Key.Equals(key)))
                SurveyStores.Remove(key);

            var survey = UoW.Surveys.GetHydratedSurvey(surveyInstance.SurveyId).Result;
            // The last completed instance is fetched only when this instance is still open,
            // meaning Completed is null or MinValue. For an instance that is already completed,
            // null is passed to the store.
            var surveyInstanceLast =

               ((surveyInstance.Completed == null) || (surveyInstance.Completed == DateTimeOffset.MinValue)) ?

                UoW.SurveyInstances.GetLastCompletedSurveyInstance(survey.SurveyId, ModuleContentId).Result :

                null;

            // Finds the local SQLite row for this survey within this assessment. Its Id becomes
            // the local instance id, or 0 when no row exists.
            var sqlSurveyInstance = SqlUoW.SurveyInstances.GetSurveyInstanceForAssessment(surveyInstance.SurveyId, ModuleContentId, AssessmentInstanceId, LocalAssessmentInstanceId);
            var surveyInstanceLocalId = sqlSurveyInstance?.Id ?? 0;
            var hydratedSurveyInstance = UoW.SurveyInstances.GetHydratedSurveyInstance(surveyInstance.SurveyInstanceId, surveyInstanceLocalId).Result;

            var item = new SurveyStore(hydratedSurveyInstance,
                                       survey,
                                       surveyInstanceLocalId,
                                       surveyInstanceLast,
                                       false,
                                       true,
                                       AssessmentInstanceId,
                                       LocalAssessmentInstanceId);

            SurveyStores.Add(key, item);
        }

        /// <summary>
        /// Opens the question groups for an instance that already has a registered store. If no
        /// store matches the key, First throws, and the catch below shows the retry alert.
        /// </summary>
        private async void EditSurveyInstance(SurveyInstanceHydrateDTO surveyInstance)
        {
            try
            {
                // The loading dialog opened here is closed in the finally block, whether the push
                // succeeds or fails.
                NotificationService.DialogService.ShowLoading("Preparing Survey", "Please Wait", false);

                await Task.Run(async () =>
                {
                    var key = new StoreKey()
                    {
                        ModuleContentId = surveyInstance.ModuleContentId,
                        SurveyId = surveyInstance.SurveyId
                    };

                    var viewModel = new QuestionGroupListVM(SurveyStores.Where(x => x.Key.Equals(key)).Select(x => x.Value).First(), true);
                    var title = PrimaryModuleAttributeContentValue;
                    // The title falls back to the module content's display name. It is recomputed
                    // from the cached module content JSON only when a local row for it exists.
                    var sqlModuleContent = SqlUoW.ModuleContents.GetByModuleContentId(ModuleContentId);

                    if (sqlModuleContent != null)
                    {
                        var moduleContent = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(sqlModuleContent.Data);
                        title = ModuleContentService.GetPrimaryModuleAttributeContentValue(SqlUoW.Modules.GetHydratedModule(moduleContent.ModuleId), moduleContent);
                    }

                    // Sent before the page push, so listeners already know which module content
                    // and survey are being edited when the page appears.
                    MessagingCenter.Send(this, "AssessmentInstanceModuleContentListItemVM:UpdateAssessmentParameter",
                        new AssessmentSurveyModuleContentDTO {ModuleContentId = ModuleContentId, SurveyId = surveyInstance.SurveyId});

                    await NavigationService.PushAsync(viewModel, $"{title} Question Groups", false);
                });
            }
            catch (Exception ex)
            {
                // Reports and logs the failure, then tells the user to try again.
                var analyticsProperties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in AssessmentInstanceModuleContentListItemVM method EditSurveyInstance." }
                };

                Crashes.TrackError(ex, analyticsProperties);
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstanceModuleContentListItemVM method EditSurveyInstance.", Ex = ex});

                NotificationService.DialogService.PresentOKAlert("Edit Survey",
                    "A problem was encountered while preparing the survey for editing, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Starts a new survey instance, but only when the user's permission for the survey allows
        /// creating one.
        /// </summary>
        private async void AddSurveyInstance(int surveyId)
        {
            try
            {
                NotificationService.DialogService.ShowLoading("Preparing Survey", "Please Wait", false);

                await Task.Run(async () =>
                {
                    var survey = Surveys.FirstOrDefault(x => x.SurveyId == surveyId);

                    // Permission is asked for the survey's master id, or its own id when it has
                    // none (as in AssessmentStore), or 0 when surveyId is not in Surveys.
                    var permission = await UoW.Surveys.GetUserPermissionForSurvey(survey?.MasterSurveyId ?? survey?.SurveyId ?? 0);

                    // Without Create permission, no store is built and the user only sees the
                    // access alert.
                    if (permission.Create)
                    {
                        var baseSurvey = await UoW.Surveys.GetHydratedSurvey(surveyId);
                        var surveyInstanceLast = await UoW.SurveyInstances.GetLastCompletedSurveyInstance(baseSurvey.SurveyId, ModuleContentId);

                        // The new instance carries only the module content and survey ids. It is
                        // passed to SurveyStore with a local id of 0.
                        var surveyInstanceHydrate = new SurveyInstanceHydrateDTO
                        {
                            ModuleContentId = ModuleContentId,
                            SurveyId = baseSurvey.SurveyId
                        };

                        var item = new SurveyStore(surveyInstanceHydrate, baseSurvey, 0, surveyInstanceLast, false , true, AssessmentInstanceId, LocalAssessmentInstanceId);
                        var key = new StoreKey()
                        {
                            ModuleContentId = surveyInstanceHydrate.ModuleContentId,
                            SurveyId = surveyInstanceHydrate.SurveyId
                        };

                        // Unlike AddStore, an existing store for this key is kept. The page below
                        // is built on the registered store.
                        if (!SurveyStores.Any(x => x.Key.Equals(key)))
                            SurveyStores.Add(key, item);
                        else
                        {
                            // The freshly built item is discarded here, and the page and
                            // SurveyStore.staticInstance both get the registered store.
                            item = SurveyStores[key];
                            SurveyStore.staticInstance = item;
                        }

                        // Unlike EditSurveyInstance, this builds the page with the single-argument
                        // constructor.
                        var viewModel = new QuestionGroupListVM(item);

                        var title = PrimaryModuleAttributeContentValue;
                        // surveyInstanceHydrate.ModuleContentId was set from ModuleContentId
                        // above, so this lookup matches the one in EditSurveyInstance.
                        var sqlModuleContent = SqlUoW.ModuleContents.GetByModuleContentId(surveyInstanceHydrate.ModuleContentId);

                        if (sqlModuleContent != null)
                        {
                            var moduleContent = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(sqlModuleContent.Data);
                            title = ModuleContentService.GetPrimaryModuleAttributeContentValue(SqlUoW.Modules.GetHydratedModule(moduleContent.ModuleId), moduleContent);
                        }

                        await NavigationService.PushAsync(viewModel, $"{title} Question Groups", false);
                    }
                    else
                    {
                        NotificationService.DialogService.PresentOKAlert("Create Survey", "You do not have sufficient access to start a new survey.", "Ok");
                    }
                });
            }
            catch (Exception ex)
            {
                // Unlike the other handlers in this class, the analytics message here also
                // includes the exception text.
                var analyticsProperties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in AssessmentInstanceModuleContentListItemVM method AddSurveyInstance. : " + ex.Message }
                };

                Crashes.TrackError(ex, analyticsProperties);
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentInstanceModuleContentListItemVM method AddSurveyInstance.", Ex = ex});

                NotificationService.DialogService.PresentOKAlert("Create Survey",
                    "A problem was encountered while creating the new survey, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }
        #endregion
    }
}
