/*
 * Drives a page that walks the user through one question group's survey questions one at a time,
 * counting only visible questions for position and progress. Next, Skip and Previous save the
 * current answer when editing is enabled, check phone and email answers, and move to the nearest
 * visible neighbour. Navigation can also jump straight to a question by its id. The current
 * question's validity events feed IsValid and CanCompleteSurvey. A "SurveyUpdated" message sets a
 * changes flag, and CleanupPage uses that flag to save any pending answer before it unsubscribes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel.Interfaces;
using TelviVo.ViewModel.Stores;
using Xamarin.Forms;
using static TelviVo.Services.NotificationService;

namespace TelviVo.ViewModel
{
    public class QuestionAnswerPageVM : QuestionAnswerVMBase
    {
        /// <summary>
        /// Points to the most recently constructed page view model, because the constructor
        /// overwrites it each time.
        /// </summary>
        public static QuestionAnswerPageVM Instance;
        public bool _lastQuestionDontShow;
        private string _progressCount;
        public bool _firstQuestion;
        public bool _noQuestions;
        /// <summary>
        /// Set by Done once it has saved, so CleanupPage does not save the same answer a second
        /// time.
        /// </summary>
        private bool _doneClicked;
        /// <summary>
        /// Raised by any "SurveyUpdated" message, and only reset when a new instance is
        /// constructed.
        /// </summary>
        private bool _changesMade;
        /// <summary>
        /// Static, so when a lookup finds no group, the name from an earlier lookup, possibly by
        /// another instance, is returned again.
        /// </summary>
        private static string _questionGroupName;
        private ISurveyQuestionVM<object> _surveyInstanceQuestion;
        /// <summary>
        /// Starts true so a fresh page is not treated as invalid before any validity event arrives.
        /// </summary>
        private bool _isValid = true;
        public QuestionAnswerPageVM(SurveyStore surveyStore, int questionGroupId, bool updateAssessment = false) : base(surveyStore, questionGroupId, updateAssessment)
        {   
            // With an empty list no question is assigned, and the getter later supplies a blank
            // placeholder that is not in the list.
            if (SurveyInstanceQuestions.Count > 0)
            {
                AssignInitialQuestion();
            }
            NextCommand = new Command(Next);
            SkipCommand = new Command(Skip);
            PreviousCommand = new Command(Previous);
            Instance = this;
            SubscribeToMessages();
        }
        public ICommand NextCommand { get; protected set; }
        public ICommand SkipCommand { get; protected set; }
        public ICommand PreviousCommand { get; protected set; }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// True only on the last visible question when the shared store allows updating or
        /// modifying a completed survey. For example, with 5 visible questions this requires
        /// position 5, then either a non-required question or a valid answer.
        /// </summary>
        public bool CanCompleteSurvey
        {
            get
            {
                if ((SurveyStore.staticInstance.CanUpdate || SurveyStore.staticInstance.ModifyCompleted) && VisibleQuestionPosition != 0 &&
                    VisibleQuestionPosition == SurveyInstanceQuestions.FindAll(q => q.IsVisible).Count)
                {
                    if (!SurveyInstanceQuestion.IsRequired)
                    {
                        return true;
                    }
                    return IsValid;
                }
                return false;
            }
        }

        public bool LastQuestionDontShow
        {
            get => _lastQuestionDontShow;
            set
            {
                _lastQuestionDontShow = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The getter never yields null, so the fallback 0 is not reached. The blank placeholder
        /// gives -1, and moving forward from it lands on index 0.
        /// </summary>
        public int AbsoluteQuestionPosition => SurveyInstanceQuestion != null
            ? SurveyInstanceQuestions.IndexOf(SurveyInstanceQuestion)
            : 0;

        /// <summary>
        /// Position is 1-based among visible questions and is 0 when the current question is not
        /// one of them, such as the placeholder or a hidden question reached by id.
        /// </summary>
        public int VisibleQuestionPosition => 
            SurveyInstanceQuestion != null ? 
                SurveyInstanceQuestions.FindAll(q => q.IsVisible).IndexOf(SurveyInstanceQuestion) + 1 : 
                0;

        public string ProgressCount {
            get => _progressCount;
            set { _progressCount = value;
                NotifyPropertyChanged();
            }
        }

        public bool FirstQuestion
        {
            get => _firstQuestion;
            set
            {
                _firstQuestion = value;
                NotifyPropertyChanged();
            }
        }
        
        public bool NoQuestions
        {
            get => _noQuestions;
            set
            {
                _noQuestions = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Reading this also refreshes ProgressCount, FirstQuestion, NoQuestions and
        /// LastQuestionDontShow. For example, on the 2nd of 4 visible questions it sets "2/4" and
        /// returns 0.5. With no visible questions the divisor becomes 1, so the result is 0 rather
        /// than a division by zero.
        /// </summary>
        public double Progress
        {
            get {
                ProgressCount = VisibleQuestionPosition + "/" + SurveyInstanceQuestions.FindAll(q => q.IsVisible).Count;
                FirstQuestion = VisibleQuestionPosition == 1 || VisibleQuestionPosition == 0;
                NoQuestions = VisibleQuestionPosition == 0;
                double totalProgress = VisibleQuestionPosition / (double)(SurveyInstanceQuestions.Any(q => q.IsVisible) ? SurveyInstanceQuestions.FindAll(q => q.IsVisible).Count : 1);
                // Flags the final visible question when the base class reports that updating is
                // not allowed.
                LastQuestionDontShow = totalProgress == 1d && !CanUpdate;
                return totalProgress;
            }
        }

        public ISurveyQuestionVM<object> SurveyInstanceQuestion
        {
            // Lazily creates an empty placeholder without subscribing to its events, so reads are
            // never null even before a question is assigned.
            get => _surveyInstanceQuestion ?? (_surveyInstanceQuestion = new SurveyInstanceQuestionVM(new AnswerContentDTO(), new QuestionDTO(), null));
            set {
                // Detaches the handler from the old question so only the current question's
                // validity reaches IsValid. The cast throws if a different ISurveyQuestionVM
                // implementation is assigned.
                if (_surveyInstanceQuestion != null)
                {
                    ((SurveyInstanceQuestionVM)_surveyInstanceQuestion).IsValidChanged -= OnIsValidChanged;
                }
                _surveyInstanceQuestion = value;
                ((SurveyInstanceQuestionVM) _surveyInstanceQuestion).IsValidChanged += OnIsValidChanged;
                NotifyPropertyChanged();
                // Raised explicitly because both values are computed from the current question and
                // have no setters of their own.
                InvokeNotifyPropertyChanged("CanCompleteSurvey");
                InvokeNotifyPropertyChanged("Progress");
            }
        }

        private void SubscribeToMessages()
        {
            MessagingCenter.Subscribe<SurveyInstanceQuestionVM>(this, "SurveyUpdated", sender =>
            {
                _changesMade = true;
            });
        }

        private void UnsubscribeFromMessages()
        {
            MessagingCenter.Unsubscribe<SurveyInstanceQuestionVM>(this, "SurveyUpdated");
        }

        public string QuestionGroupName
        {
            get
            {
                // Before any question has been assigned, the group this page was opened for
                // supplies the name.
                if(_surveyInstanceQuestion == null)
                {
                    return CurrentQuestionGroup.Name;
                }
                var childGroup = SurveyStore.staticInstance.MasterQuestionGroupList
                    .FirstOrDefault(x => x.QuestionGroupId == _surveyInstanceQuestion.QuestionDto.QuestionGroupId);
                // The top-level list is searched first and gives Name; child groups are searched
                // next and give Title instead.
                if(childGroup == null)
                {
                    var questionGroup = SurveyStore.staticInstance.MasterQuestionGroupList
                        .SelectMany(x => x.ChildGroups)
                        .FirstOrDefault(x => x.QuestionGroupId == _surveyInstanceQuestion.QuestionDto.QuestionGroupId);
                    if(questionGroup != null)
                    {
                        _questionGroupName = questionGroup.Title;
                    }
                }
                else
                {
                    _questionGroupName = childGroup.Name;
                }
                return _questionGroupName;
            }
        }

        private void AssignInitialQuestion()
        {
            SurveyInstanceQuestionVM surveyInstanceQuestion;
            if ((surveyInstanceQuestion = SurveyInstanceQuestions.FirstOrDefault(si => si.IsVisible) as SurveyInstanceQuestionVM) != null)
            {
                SurveyInstanceQuestion = surveyInstanceQuestion;
            }
        }
        public override void CleanupPage()
        {
            // Saves on leaving only when editing is on, Done has not already saved, an answer
            // exists, and a change message was seen.
            if (EditingEnabled && !_doneClicked &&  SurveyInstanceQuestion.HasValue && _changesMade)
            {
                SaveAnswerContentForQuestion((SurveyInstanceQuestionVM)SurveyInstanceQuestion);
            }
            // Unsubscribing stops the messaging centre from delivering further updates to this
            // discarded page.
            UnsubscribeFromMessages();
            base.CleanupPage();
        }

        public override void OnQuestionSelectedFromNavigation(int questionGroupId, int questionId)
        {
            SkipToSelectedQuestion(questionId);
        }

        public override void Done()
        {
            if (EditingEnabled)
            {
                if (SurveyInstanceQuestion.IsRequired)
                {
                    // A phone or email answer that is empty or invalid triggers an alert. The
                    // early return happens only when a value is present, so an empty required
                    // answer still reaches the save check and base.Done.
                    if (!SurveyInstanceQuestion.HasValue || !SurveyInstanceQuestion.IsValid)
                    {
                        if (SurveyInstanceQuestion.QuestionType == QuestionType.Phone)
                        {
                            DialogService.PresentOKAlert("Invalid Answer to Question", 
                                "Unable to save the question, " +
                                "invalid Phone number format. " +
                                "Must be in the (xxx) xxx-xxxx form.", "Ok");
                            if (SurveyInstanceQuestion.HasValue)
                                return;
                        }
                        else if (SurveyInstanceQuestion.QuestionType == QuestionType.Email)
                        {
                            DialogService.PresentOKAlert("Invalid Answer to Question", 
                                "Unable to save the question, " +
                                "invalid Email Address. " +
                                "Must be in the _@_._ form.", "Ok");
                            if (SurveyInstanceQuestion.HasValue)
                                return;
                        }
                    }
                }
                
                _doneClicked = true;
                if (SurveyInstanceQuestion.HasValue)
                {
                    SaveAnswerContentForQuestion((SurveyInstanceQuestionVM)SurveyInstanceQuestion);
                } 
            }
            base.Done();
        }

        public void Next()
        {
            // A present, valid answer is saved and the assessment link is updated on a background
            // task that is not awaited, so navigation proceeds at once.
            if (SurveyInstanceQuestion.HasValue && SurveyInstanceQuestion.IsValid)
            {
                if (EditingEnabled)
                {
                    SaveAnswerContentForQuestion((SurveyInstanceQuestionVM)SurveyInstanceQuestion);
                }
                Task.Run(async () => { await UpdateAssessmentInfo(); });
            }
            else if(SurveyInstanceQuestion.IsRequired || (SurveyInstanceQuestion.HasValue && !SurveyInstanceQuestion.IsValid))
            {
                if (SurveyInstanceQuestion.QuestionType == QuestionType.Phone)
                {
                    DialogService.PresentOKAlert("Invalid Answer to Question", 
                        "Unable to save the question, " +
                        "invalid Phone number format. " +
                        "Must be in the (xxx) xxx-xxxx form.", "Ok");
                    return;
                }
                if (SurveyInstanceQuestion.QuestionType == QuestionType.Email)
                {
                    DialogService.PresentOKAlert("Invalid Answer to Question", 
                        "Unable to save the question, " +
                        "invalid Email Address. " +
                        "Must be in the _@_._ form.", "Ok");
                    return;
                }
            }
            ChangeActiveQuestion(true);
        }

        private async Task UpdateAssessmentInfo()
        {
            if (AssessmentStore.instance != null)
            {
                // Runs only when the current survey belongs to one of the store's assessments.
                if (AssessmentStore.instance.AssessmentSurveys.SelectMany(x => x.Surveys).Any(x => x.SurveyId == LocalSurveyStore.SurveyDto.SurveyId))
                {
                    // An id of 0 means the assessment instance is not stored yet, so it is saved
                    // first and its id can then be copied.
                    if (AssessmentStore.instance.AssessmentInstanceId == 0)
                    {
                        await AssessmentStore.instance.SaveAssessmentInstance(LocalSurveyStore.LocalAssessmentInstanceId);
                    }
                    LocalSurveyStore.SurveyInstanceHydrateDto.AssessmentInstanceId = AssessmentStore.instance.AssessmentInstanceId;
                    try
                    {
                        // The stored survey row keeps its state as JSON, so the id is written into
                        // the deserialised object and the row is re-serialised and updated to
                        // match the in-memory DTO.
                        var survey = SqlUoW.SurveyInstances.GetById<SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId);
                        var hydrateSurvey = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(survey.Data);
                        hydrateSurvey.AssessmentInstanceId = AssessmentStore.instance.AssessmentInstanceId;
                        survey.Data = JsonConvert.SerializeObject(hydrateSurvey);
                        SqlUoW.SurveyInstances.Update(survey);
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }
        }

        /// <summary>
        /// Saves a valid answer but never blocks or alerts, so the user always moves forward.
        /// </summary>
        public void Skip()
        {
            if (EditingEnabled && SurveyInstanceQuestion.HasValue && SurveyInstanceQuestion.IsValid)
            {
                SaveAnswerContentForQuestion((SurveyInstanceQuestionVM)SurveyInstanceQuestion);
            }
            ChangeActiveQuestion(true);
        }

        /// <summary>
        /// Applies the same save and phone/email checks as Next, moves backwards, and does not
        /// update the assessment link.
        /// </summary>
        public void Previous()
        {
            if (EditingEnabled && SurveyInstanceQuestion.HasValue && SurveyInstanceQuestion.IsValid)
            {
                SaveAnswerContentForQuestion((SurveyInstanceQuestionVM)SurveyInstanceQuestion);
            }
            else if(SurveyInstanceQuestion.IsRequired || (SurveyInstanceQuestion.HasValue && !SurveyInstanceQuestion.IsValid))
            {
                if (SurveyInstanceQuestion.QuestionType == QuestionType.Phone)
                {
                    DialogService.PresentOKAlert("Invalid Answer to Question", 
                        "Unable to save the question, " +
                        "invalid Phone number format. " +
                        "Must be in the (xxx) xxx-xxxx form.", "Ok");
                    return;
                }
                if (SurveyInstanceQuestion.QuestionType == QuestionType.Email)
                {
                    DialogService.PresentOKAlert("Invalid Answer to Question", 
                        "Unable to save the question, " +
                        "invalid Email Address. " +
                        "Must be in the _@_._ form.", "Ok");
                    return;
                }
            }
            ChangeActiveQuestion(false);
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. A loading overlay covers the switch
        /// and is hidden after a 500 ms delay.
        /// </summary>
        private async void SkipToSelectedQuestion(int questionId)
        {
            DialogService.ShowLoading("Preparing Question", "Please Wait");
            if (EditingEnabled && SurveyInstanceQuestion.HasValue && SurveyInstanceQuestion.IsValid)
            {
                SaveAnswerContentForQuestion((SurveyInstanceQuestionVM)SurveyInstanceQuestion);
            }

            // Matches on QuestionId regardless of visibility. An unknown id leaves the current
            // question unchanged.
            if (SurveyInstanceQuestions.FirstOrDefault(x => x.QuestionDto.QuestionId == questionId) is SurveyInstanceQuestionVM question)
            {
                SurveyInstanceQuestion = question;
            }
            await Task.Delay(500);
            DialogService.HideLoading();
        }

        /// <summary>
        /// Steps one index at a time and recurses past hidden questions. For example, from index 2
        /// moving forward with index 3 hidden, the call recurses with position 3 and lands on index
        /// 4.
        /// </summary>
        private void ChangeActiveQuestion(bool movingForward, int? assignedPosition = null)
        {
            // Reset before moving so the new question starts as valid until it reports otherwise.
            IsValid = true;
            int index = assignedPosition ?? AbsoluteQuestionPosition;
            index = movingForward ? index + 1  : index - 1;
            // At either end of the list nothing changes, so Next on the last question or Previous
            // on the first stays put.
            if ((movingForward && index >= SurveyInstanceQuestions.Count) || (!movingForward && index < 0))
            {
                return;
            }
            
            if (SurveyInstanceQuestions[index].IsVisible)
            {
                // Tells the view to scroll back to the top before the new question is shown.
                MessagingCenter.Send(this, "resetscroll");
                SurveyInstanceQuestion = SurveyInstanceQuestions[index];
            }
            else
            {
                ChangeActiveQuestion(movingForward, index);
            }
            DependencyService.Get<Services.Interfaces.IForceKeyboardDismissalService>().DismissKeyboard();
        }

        /// <summary>
        /// Mirrors the current question's validity and refreshes whether the survey can be
        /// completed.
        /// </summary>
        private void OnIsValidChanged(object sender, IsValidEventArgs e)
        {
            IsValid = e.IsValid;
            NotifyPropertyChanged(nameof(CanCompleteSurvey));
        }
    }
}
