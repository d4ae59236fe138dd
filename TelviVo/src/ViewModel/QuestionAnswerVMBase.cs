/*
 * Backs the screen where a user answers one question group of a survey held in a SurveyStore. The
 * constructor finds the group by id and copies its questions. It then subscribes to
 * MessagingCenter messages sent by SurveyInstanceQuestionVM instances, so answer saves, deletions,
 * rule runs, additional-question toggles and score updates go to the store. Done runs on a
 * background task: it trims answers, updates the assessment, validates, then saves the group and
 * pops the page. CleanupPage removes the subscriptions and saves pending edits if the page is left
 * without Done. Geo-location answers are filled on other tasks, and saving polls each question's
 * WaitingForGeoLocation flag until those lookups end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviVo.DataAccess;
using TelviVo.DataModel.Enum;
using TelviVo.Model;
using TelviVo.DataModel.TransferObjects;
using TelviVo.ViewModel.Interfaces;
using System.Windows.Input;
using Xamarin.Forms;
using TelviVo.Services;
using System.Collections.ObjectModel;
using TelviVo.ViewModel.Stores;
using TelviVo.DataModel;
using Newtonsoft.Json;
using TelviVo.DataAccess.Model;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Microsoft.AppCenter.Crashes;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Derived view models supply navigation handling through OnQuestionSelectedFromNavigation and
    /// may override Done. An instance must have CleanupPage called, or its MessagingCenter
    /// subscriptions stay registered.
    /// </summary>
    public class QuestionAnswerVMBase : ViewModelBase
    {
        /// <summary>
        /// Set only after Done has started a successful save, so CleanupPage does not save the same
        /// group a second time while the page is popping.
        /// </summary>
        private bool _instanceSaved = false;
        private bool _editingEnabled = false;
        /// <summary>
        /// Set by the save and delete handlers, and only when the question they receive is visible;
        /// CleanupPage saves on exit only if this is true.
        /// </summary>
        private bool _changesMade = false;
        private bool _questionListIsRendering;
        private bool _doneDisabled = false;
        /// <summary>
        /// Keeps a second tap from opening the survey navigation modal while one is already
        /// awaited.
        /// </summary>
        private bool _modalIsOpen = false;       

        public SurveyStore LocalSurveyStore { get; set; }
        /// <summary>
        /// A snapshot of the group's AllQuestions taken at construction; DoGeoQuestion walks it by
        /// index, so its order is the display order the geo scans rely on.
        /// </summary>
        public List<ISurveyQuestionVM<object>> SurveyInstanceQuestions { get; set; }
        public RootQuestionGroupItem CurrentQuestionGroup { get; set; }
        public MobileDisplayModeType SurveyDisplayMode { get; set; }
        public ICommand DoneCommand { get; protected set; }
        public ICommand EnableEditCommand { get; protected set; }
        /// <summary>
        /// Builds a new Command on every read instead of caching one.
        /// </summary>
        public ICommand OpenSurveyNavigationCommand
        {
            get
            {
                return new Command(OpenSurveyNavigation);
            }
        }

        /// <summary>
        /// CanUpdate, CanComplete and CanModifyCompleted pass straight through to the store; they
        /// do not notify when the store's values change.
        /// </summary>
        public bool CanUpdate
        {
            get
            {
                return LocalSurveyStore.CanUpdate;
            }
        }

        public bool CanComplete
        {
            get
            {
                return LocalSurveyStore.CanComplete;
            }
        }

        public bool CanModifyCompleted
        {
            get
            {
                return LocalSurveyStore.ModifyCompleted;
            }
        }

        /// <summary>
        /// The setter copies the value into the store, so store-side logic sees the same editing
        /// state as this view model.
        /// </summary>
        public bool EditingEnabled
        {
            get
            {
                return _editingEnabled;
            }
            set
            {
                _editingEnabled = value;
                LocalSurveyStore.EditingEnabled = _editingEnabled;

                // Recomputed on every set, whatever value is assigned: true whenever the instance
                // has a completion date. EnableEdit therefore has to clear it again after turning
                // editing on.
                ShowEditButton = LocalSurveyStore.SurveyInstanceHydrateDto.Completed.HasValue;
                NotifyPropertyChanged("EditingEnabled");
                NotifyPropertyChanged("ShowEditButton");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; code that sets it raises
        /// "ShowEditButton" itself.
        /// </summary>
        public bool ShowEditButton { get; set; }

        public bool QuestionListIsRendering
        {
            get
            {
                return _questionListIsRendering;
            }
            set
            {
                _questionListIsRendering = value;
                NotifyPropertyChanged("QuestionListIsRendering");
            }
        }

        /// <summary>
        /// Fixed by the constructor; when true, a successful Done also sends the
        /// UpdateAssessmentModifiedDate message.
        /// </summary>
        private bool _updateAssessment { get; set; }

        public bool DoneDisabled
        {
            get
            {
                return _doneDisabled;
            }
            set
            {
                _doneDisabled = value;
                NotifyPropertyChanged("DoneDisabled");
            }
        }

        /// <summary>
        /// The store must be assigned before EditingEnabled is set, because the setter writes into
        /// LocalSurveyStore and reads its hydrate DTO.
        /// </summary>
        public QuestionAnswerVMBase(SurveyStore surveyStore, int questionGroupId, bool updateAssessment)
        {
            _updateAssessment = updateAssessment;

            LocalSurveyStore = surveyStore;
            
            // Editing starts on only for an instance with no completion date whose store allows
            // updates; completed instances open read-only until EnableEdit.
            EditingEnabled = !LocalSurveyStore.SurveyInstanceHydrateDto.Completed.HasValue && CanUpdate;
            SurveyDisplayMode = (MobileDisplayModeType)LocalSurveyStore.SurveyDto.MobileDisplayModeTypeId;
            // When no group matches questionGroupId, CurrentQuestionGroup is null and the question
            // list falls back to an empty list.
            CurrentQuestionGroup = surveyStore.MasterQuestionGroupList.FirstOrDefault(mqg => mqg.QuestionGroupId == questionGroupId);
            SurveyInstanceQuestions = CurrentQuestionGroup != null ? CurrentQuestionGroup.AllQuestions.ToList() : new List<ISurveyQuestionVM<object>>();

            // Each Image question gets a new empty ImageValues collection and each File question a
            // new empty DocumentValues collection, dropping whatever those view models held
            // before.
            ClearImagesForQuestions();
            ClearDocumentsForQuestions();

            DoneCommand = new Command(Done);
            EnableEditCommand = new Command(EnableEdit);

            // With no survey rules this instance never subscribes to the rule message, so
            // questions asking for rule processing are ignored here.
            if (LocalSurveyStore.SurveyRules != null && LocalSurveyStore.SurveyRules.Count > 0)
            {
                MessagingCenter.Subscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:ProcessRulesAndActions", (question) =>
                {
                    ProcessRulesAndActions(question);
                });
            }

            // ProcessAdditionalQuestions, ShowAdditionalQuestions, SaveAnswerContentForQuestion,
            // DeleteAnswerContentForQuestion and UpdateScoreForGroup are subscribed whether or not
            // rules exist.
            MessagingCenter.Subscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:ProcessAdditionalQuestions", (question) =>
           {
               ProcessAdditionalQuestions(question);
           });

            MessagingCenter.Subscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:ShowAdditionalQuestions", (question) =>
            {
                ShowAdditionalQuestions(question);
            });

            MessagingCenter.Subscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:SaveAnswerContentForQuestion", (question) =>
            {
                SaveAnswerContentForQuestion(question);
            });

            // The only message with an argument: the int goes unchanged to the store's delete
            // call.
            MessagingCenter.Subscribe<SurveyInstanceQuestionVM, int>(this, "SurveyInstanceQuestionVM:DeleteAnswerContentForQuestion", (question, args) =>
            {
                DeleteAnswerContentForQuestion(question, args);
            });

            // The sending question is ignored; scores are recalculated across the whole current
            // group.
            MessagingCenter.Subscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:UpdateScoreForGroup", (question) =>
            {
                CurrentQuestionGroup.UpdateScoresForGroups();
            });
        }

        /// <summary>
        /// Unsubscribes from all six messages, then handles two cases. A preview only tells
        /// listeners to refresh their groups. A non-preview saves without navigating when editing
        /// is on, Done has not already saved, and a visible question was changed.
        /// </summary>
        public override void CleanupPage()
        {
            base.CleanupPage();

            MessagingCenter.Unsubscribe<SurveyInstanceQuestionVM, int>(this, "SurveyInstanceQuestionVM:DeleteAnswerContentForQuestion");
            MessagingCenter.Unsubscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:ProcessRulesAndActions");
            MessagingCenter.Unsubscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:ProcessAdditionalQuestions");
            MessagingCenter.Unsubscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:ShowAdditionalQuestions");
            MessagingCenter.Unsubscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:SaveAnswerContentForQuestion");
            MessagingCenter.Unsubscribe<SurveyInstanceQuestionVM>(this, "SurveyInstanceQuestionVM:UpdateScoreForGroup");

            if (LocalSurveyStore.IsPreview)
            {
                MessagingCenter.Send(this, "QuestionAnswerVM:UpdateGroupsAfterSave");
            }

            if (EditingEnabled && !_instanceSaved && _changesMade && !LocalSurveyStore.IsPreview)
            {
                // navigate is false because the page is already being removed; a pop here would
                // act on a different page.
                SaveChangesToGroup(false);
            }
        }

        /// <summary>
        /// Passes a one-element list holding only the current group to the map modal, so only this
        /// group's questions can be chosen. A chosen question goes to the virtual
        /// OnQuestionSelectedFromNavigation hook; a null result means nothing was picked.
        /// </summary>
        private async void OpenSurveyNavigation()
        {
            try
            {
                if (!_modalIsOpen)
                {
                    _modalIsOpen = true;

                    var tempList = new List<RootQuestionGroupItem>();
                    tempList.Add(CurrentQuestionGroup);
                    var question = await ModalService.DisplaySurveyMapModal(tempList, CurrentQuestionGroup.Name);
                    
                    if(question != null)
                    {
                        OnQuestionSelectedFromNavigation(question.QuestionGroupId, question.QuestionId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported three ways: to App Center Crashes with a message property,
                // to the local log, and to the user as an alert.
                var properties = new Dictionary<string, string>
                {
                    { "Analytics Message", $"Exception in Question Answer View Model Base method OpenSurveyNavigation." }
                };

                Crashes.TrackError(ex, properties);

                UoW.Logs.LogMessage(new LogDTO { Message = $"Exception in Question Answer View Model Base method OpenSurveyNavigation.", Ex = ex });

                NotificationService.DialogService.PresentOKAlert("Survey Navigation", "A problem was encountered while opening the survey navigation menu, please try again.", "Ok");
            }
            finally
            {
                _modalIsOpen = false;
            }
        }

        /// <summary>
        /// Receives the group id and question id picked in the navigation modal; the base class
        /// does nothing with them.
        /// </summary>
        public virtual void OnQuestionSelectedFromNavigation(int questionGroupId, int questionId)
        {
            //empty on purpose to be overridden in derived classes
        }

        /// <summary>
        /// The lock and doneClicked cover only the synchronous part of Done. Task.Run is not
        /// awaited, so the finally block clears doneClicked as soon as the work is queued. Past
        /// that point only DoneDisabled stays set until an error or an invalid-answer result clears
        /// it.
        /// </summary>
        private readonly object doneLock = new object();
        private bool doneClicked;
        public virtual void Done()
        {
            lock (doneLock)
            {
                if (doneClicked)
                {
                    return;
                }
                doneClicked = true;
                DoneDisabled = true;

                try
                {
                    // All saving, validation and navigation below runs off the UI thread; UI work
                    // inside is sent back through Device.BeginInvokeOnMainThread.
                    Task.Run(async () =>
                    {
                        //remove leading and trailing spaces from the answers of the survey
                        if (SurveyDisplayMode == MobileDisplayModeType.ListVerticalAnswers && LocalSurveyStore != null)
                        {
                            try
                            {
                                foreach (var item in CurrentQuestionGroup?.AllQuestions.Select(x => x.AnswerContentDto))
                                {
                                    LocalSurveyStore.RemoveLeadingOrTrailingSpace(item);
                                }

                                // The row's Data column holds the whole SurveyInstanceHydrateDTO
                                // as JSON. It is deserialized, each AnswerContents entry is
                                // trimmed, and the object is serialized and written back with
                                // Update.
                                var surveyInstance = SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId);

                                if (surveyInstance != null)
                                {
                                    SurveyInstanceHydrateDTO hydrateObject = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstance.Data);

                                    foreach (var item in hydrateObject?.AnswerContents)
                                    {
                                        LocalSurveyStore.RemoveLeadingOrTrailingSpace(item);
                                    }

                                    surveyInstance.Data = JsonConvert.SerializeObject(hydrateObject);

                                    SqlUoW.SurveyInstances.Update(surveyInstance);
                                }
                            }
                            catch (Exception e)
                            {
                                // A trimming failure is logged and swallowed, so the assessment
                                // update and the save below still run.
                                var message = new LogDTO
                                {
                                    Message = "Error in removing Leading or Trailing spaces",
                                    Ex = e
                                };

                                UoW.Logs.LogMessage(message);
                            }

                        }

                        //We want to update the Assessment Instana and Local Survey data prior to navigating to the Assessment. Otherwise we can run into scenario where the user will see the Assessment List before the Assessment data is updated.
                        if (AssessmentStore.instance != null && (AssessmentStore.instance.AssessmentSurveys.SelectMany(x => x.Surveys).Any(x => x.SurveyId == LocalSurveyStore.SurveyDto.SurveyId) || AssessmentStore.instance.AssessmentInstanceId == 0))
                        {
                            await AssessmentStore.instance.SaveAssessmentInstance(LocalSurveyStore.LocalSurveyInstanceId);
                        }

                        // A preview only pops the page: no validation and no save.
                        if (LocalSurveyStore.IsPreview)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                NavigationService.PopAsync();
                            });
                        }
                        else
                        {

                            //if editing is not enabled then the only thing we want to do is just pop the page as nothing can be changed.
                            if (EditingEnabled)
                            {
                                //once the done button is pushed we want to make sure that all the required data on the questions have been supplied and that they are valid.
                                var invalidQuestions = CurrentQuestionGroup.AllQuestions.Where(x => x.IsVisible && SurveyService.QuestionsToValidate.Contains(x.QuestionType) && x.HasValue && !x.IsValid).Count();

                                if (invalidQuestions > 0)
                                {
                                    //pop an Ok Alert displaying that the user needs to Answer all valid questions.
                                    NotificationService.DialogService.PresentOKAlert($"Invalid Answer to Question{(invalidQuestions == 1 ? "" : "s")}", $"Unable to complete the question group, there{(invalidQuestions == 1 ? " is " : " are ")}{invalidQuestions} question{(invalidQuestions == 1 ? "" : "s")} which have invalid answer{(invalidQuestions == 1 ? "." : "s.")}", "Ok");
                                    // The page stays open and Done becomes usable again so the
                                    // answers can be corrected.
                                    DoneDisabled = false;
                                }
                                else
                                {
                                    //if the last question is a geo question that does not have a value we want to attempt to give it a value. This wont work for Preview as it would break out of that code path.
                                    SurveyInstanceQuestionVM lastQuestion = (SurveyInstanceQuestionVM)CurrentQuestionGroup.AllQuestions.LastOrDefault();
                                    if (lastQuestion != null && lastQuestion.QuestionType == QuestionType.GeoLocation && !lastQuestion.HasValue)
                                    {
                                        // The lookup runs on its own task; SaveChangesToGroup then
                                        // polls WaitingForGeoLocation before writing the instance.
                                        Task.Run(() =>
                                        {
                                            GetCurrentLocationAsync(lastQuestion);
                                        });
                                    }

                                    // SaveChangesToGroup is async void and not awaited, so the
                                    // message below and _instanceSaved follow as soon as its first
                                    // await yields, before the save has finished.
                                    SaveChangesToGroup();
                                    if (_updateAssessment)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            MessagingCenter.Send(this, "QuestionAnswerVMBase:UpdateAssessmentModifiedDate");
                                        });
                                    }
                                    // Tells CleanupPage, which runs when the save pops the page,
                                    // not to save the group again.
                                    _instanceSaved = true;
                                }
                            }
                            else
                            {
                                // With editing off nothing could have changed, so the page is only
                                // popped.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    NavigationService.PopAsync();
                                });
                            }
                        }
                    }).ContinueWith(t =>
                    {
                        var properties = new Dictionary<string, string>
                        {
                            { "Analytics Message", $"Exception in OnQuestionSelectedFromNavigation method QuestionAnswerVMBase." }
                        };

                        Crashes.TrackError(t.Exception, properties);

                        UoW.Logs.LogMessage(new LogDTO { Message = $"Exception in {nameof(QuestionAnswerVMBase)}", Ex = t.Exception });
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Services.NotificationService.DialogService.HideLoading();
                            Services.NotificationService.DialogService.PresentOKAlert("Save Error", "An error was encountered while saving your answers, please try again.", "Ok");
                            DoneDisabled = false;
                        });
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    var properties = new Dictionary<string, string>
                    {
                        { "Analytics Message", $"Exception in OnQuestionSelectedFromNavigation method QuestionAnswerVMBase." }
                    };

                    Crashes.TrackError(ex, properties);

                    UoW.Logs.LogMessage(new LogDTO { Message = $"Exception in {nameof(QuestionAnswerVMBase)}", Ex = ex });
                    Services.NotificationService.DialogService.HideLoading();
                    Services.NotificationService.DialogService.PresentOKAlert("Save Error", "An error was encountered while saving your answers, please try again.", "Ok");
                    DoneDisabled = false;
                }
                finally
                {
                    doneClicked = false;
                }
            }
        }

        /// <summary>
        /// Skipped in preview. Otherwise it shows a loading dialog and waits for pending geo
        /// lookups. It then stores default answers for the group, writes the instance, and tells
        /// listeners to refresh their groups. Last, it pops the page when navigate is true.
        /// </summary>
        private async void SaveChangesToGroup(bool navigate = true)
        {
            if (LocalSurveyStore.IsPreview)
            {
                return;
            }

            await Task.Run(async () =>
            {
                Services.NotificationService.DialogService.ShowLoading("Saving", "Please Wait");

                //check to see if there are any geo locations that are still waiting for a location before saving.
                while (CurrentQuestionGroup.AllQuestions.Any((x) => x.WaitingForGeoLocation))
                {
                    await Task.Delay(250); //if there are wait some time
                }

                // Default answers are saved before SaveSurveyInstance so they are part of what
                // gets written.
                LocalSurveyStore.SaveAllDefaultAnswers(CurrentQuestionGroup.QuestionGroupId);

                LocalSurveyStore.SaveSurveyInstance();

                //IMPORTANT: If we move this code above the save we will run into a bug where wrong data is passed into InhouseSurvey
                MessagingCenter.Send(this, "QuestionAnswerVM:UpdateGroupsAfterSave");

                Services.NotificationService.DialogService.HideLoading();
            });

            // Done passes the default true; CleanupPage passes false.
            if (navigate)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Services.NavigationService.PopAsync();
                });
            }
        }

        /// <summary>
        /// Lets the store apply survey rules after the question changed. In single-question mode it
        /// raises change notifications under the names CanCompleteSurvey and Progress, which this
        /// class does not declare.
        /// </summary>
        private void ProcessRulesAndActions(SurveyInstanceQuestionVM question)
        {
            LocalSurveyStore.ProcessRules(question);

            if (SurveyDisplayMode == MobileDisplayModeType.SingleQuestion)
            {
                InvokeNotifyPropertyChanged("CanCompleteSurvey");
                InvokeNotifyPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Only Select questions can reveal additional questions; any other type is ignored before
        /// the store is called.
        /// </summary>
        private void ProcessAdditionalQuestions(SurveyInstanceQuestionVM question)
        {
            if (question.QuestionType != QuestionType.Select)
            {
                return;
            }

            LocalSurveyStore.ProcessAdditionalQuestions(question);

            if (SurveyDisplayMode == MobileDisplayModeType.SingleQuestion)
            {
                InvokeNotifyPropertyChanged("CanCompleteSurvey");
                InvokeNotifyPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// A question that is hidden or has no value is not saved here and does not count as a
        /// change. Each save then triggers geo lookups for the empty geo questions next to it.
        /// </summary>
        protected void SaveAnswerContentForQuestion(SurveyInstanceQuestionVM question)
        {
            if (question.IsVisible && question.HasValue)
            {
                LocalSurveyStore.SaveAnswerContentForQuestion(question);
                DoGeoQuestion(question);
                _changesMade = true;
            }
        }

        /// <summary>
        /// Unlike saving, deletion needs only visibility; the question may already have no value.
        /// </summary>
        protected void DeleteAnswerContentForQuestion(SurveyInstanceQuestionVM question, int value)
        {
            if (question.IsVisible)
            {
                LocalSurveyStore.DeleteAnswerContentForQuestion(question, value);
                _changesMade = true;
            }
        }

        /// <summary>
        /// Fills empty geo questions of the answered question's group that sit next to other
        /// answers. There are two forward scans over SurveyInstanceQuestions. Each skips Header
        /// questions, starts a lookup for every same-group geo question with no value and no
        /// pending lookup, and stops at the first question of any other kind.
        /// </summary>
        private void DoGeoQuestion(SurveyInstanceQuestionVM question)
        {
            if (LocalSurveyStore.IsPreview)
            {
                return;
            }

            // The first scan starts at the first question of the same group, which picks up geo
            // questions that lead the group.
            var newQuestionIndex = SurveyInstanceQuestions.FindIndex((x) => x.QuestionDto.QuestionGroupId == question.QuestionDto.QuestionGroupId);

            while (newQuestionIndex < SurveyInstanceQuestions.Count)
            {
                var peakAtQ = (SurveyInstanceQuestionVM)SurveyInstanceQuestions[newQuestionIndex];

                if (peakAtQ.QuestionType == QuestionType.GeoLocation && peakAtQ.QuestionDto.QuestionGroupId == question.QuestionDto.QuestionGroupId)
                {
                    // The WaitingForGeoLocation check keeps one question from getting two
                    // concurrent lookups when answers are saved in quick succession.
                    if (!peakAtQ.HasValue && !peakAtQ.WaitingForGeoLocation)
                    {
                        Task.Run(() =>
                        {
                            GetCurrentLocationAsync(peakAtQ);
                        });
                    }
                }
                else if (peakAtQ.QuestionType != QuestionType.Header)
                {
                    break; //stop at the first question that is neither a geo question of this group nor a heading
                }
                newQuestionIndex++;
            }

            // The second scan starts just after the answered question. Trace for one group ordered
            // [Header, Geo, Text, Geo, Header, Geo, Select], with Text answered: the first scan
            // starts at 0, skips the Header, fetches index 1 and stops at Text (2). The second
            // starts at 3, fetches 3, skips 4, fetches 5 and stops at Select (6).
            newQuestionIndex = SurveyInstanceQuestions.IndexOf(question) + 1;

            while (newQuestionIndex < SurveyInstanceQuestions.Count)
            {
                var peakAtNextQ = (SurveyInstanceQuestionVM)SurveyInstanceQuestions[newQuestionIndex];

                if (peakAtNextQ.QuestionType == QuestionType.GeoLocation && question.QuestionDto.QuestionGroupId == peakAtNextQ.QuestionDto.QuestionGroupId)
                {
                    if (!peakAtNextQ.HasValue && !peakAtNextQ.WaitingForGeoLocation)
                    {
                        Task.Run(() =>
                        {
                            GetCurrentLocationAsync(peakAtNextQ);
                        });
                    }
                }
                else if (peakAtNextQ.QuestionType != QuestionType.Header)
                {
                    break;
                }
                newQuestionIndex++;
            }
        }

        /// <summary>
        /// Toggles: the store receives the opposite of the question's current
        /// AdditionalQuestionsShown value.
        /// </summary>
        private void ShowAdditionalQuestions(SurveyInstanceQuestionVM question)
        {
            LocalSurveyStore.ShowAdditionalQuestions(question, !question.AdditionalQuestionsShown);

            if (SurveyDisplayMode == MobileDisplayModeType.SingleQuestion)
            {
                InvokeNotifyPropertyChanged("CanCompleteSurvey");
                InvokeNotifyPropertyChanged("Progress");
            }
        }

        private void ClearImagesForQuestions()
        {
            foreach (SurveyInstanceQuestionVM imageQuestion in SurveyInstanceQuestions.Where(x => x.QuestionType == QuestionType.Image))
            {
                imageQuestion.ImageValues = new ObservableCollection<ImageSourceListItem>();
            }
        }

        private void ClearDocumentsForQuestions()
        {
            foreach (SurveyInstanceQuestionVM docQuestion in SurveyInstanceQuestions.Where(x => x.QuestionType == QuestionType.File))
            {
                docQuestion.DocumentValues = new ObservableCollection<DocumentSourceListItem>();
            }
        }

        /// <summary>
        /// Completed surveys can be reopened only when the store allows modifying them, and only
        /// after the user confirms.
        /// </summary>
        private async void EnableEdit()
        {
            //we just want to confirm with the user that they actually want to enable edit mode as it might unsync thier SurveyData and cause issues.
            if (CanModifyCompleted)
            {
                if (await NotificationService.DialogService.PresentOKCancelAlert("Confirm Edit Survey", "This action will allow you to edit the completed survey, continue?", "Cancel", "Ok"))
                {
                    // Setting EditingEnabled recomputes ShowEditButton as true for a completed
                    // instance, so it is cleared and notified right after.
                    EditingEnabled = true;

                    ShowEditButton = false;
                    NotifyPropertyChanged("ShowEditButton");
                }
            }
            else
            {
                NotificationService.DialogService.PresentOKAlert("Edit Survey", "You don't have permission to edit completed survey.", "Ok");
            }

        }

        /// <summary>
        /// Runs synchronously despite its name; callers put it on a worker task. It marks the
        /// question as waiting, reads the position only when the device is online and the question
        /// is a GeoLocation type, then saves it through the store.
        /// </summary>
        protected void GetCurrentLocationAsync(SurveyInstanceQuestionVM question)
        {
            try
            {
                if (LocalSurveyStore.IsPreview)
                {
                    return;
                }

                question.WaitingForGeoLocation = true;

                if (UoW.Admins.ConnectedToNetwork() && question.QuestionType == QuestionType.GeoLocation)
                {
                    Position Position = UoW.Admins.GetCurrentPositionAsync();

                    // The position is stored only in the first varchar answer entry; with no such
                    // entry the reading is discarded.
                    if (question.AnswerContentDto.AnswerContentVarchars.Count > 0)
                    {
                        // Written as "latitude, longitude" with culture-dependent ToString, e.g.
                        // 12.5 and -3.25 become "12.5, -3.25" under an invariant-style culture.
                        string latLong = Position.Latitude.ToString() + ", " + Position.Longitude.ToString();
                        question.AnswerContentDto.AnswerContentVarchars[0].Value = latLong;
                        LocalSurveyStore.SaveAnswerContentForQuestion(question);
                    }
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>
                {
                    { "Analytics Message", $"Exception in GetCurrentLocationAsync while attempting to get the Geo Location." }
                };

                Crashes.TrackError(ex, properties);

                UoW.Logs.LogMessage(new LogDTO { Message = $"Exception in GetCurrentLocationAsync while attempting to get the Geo Location.", Ex = ex });
            }
            finally
            {
                // Runs even after an exception or the preview return, so SaveChangesToGroup's
                // polling loop is never left waiting on this question.
                question.WaitingForGeoLocation = false;
            }
        }
    }
}
