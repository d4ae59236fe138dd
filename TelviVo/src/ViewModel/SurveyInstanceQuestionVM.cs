/*
 * Backs one survey question on screen by turning what the user enters into values on its
 * AnswerContentDto. That input can be text, numbers, phone digits, dates, times, list choices,
 * images, documents, signatures, user groups or work order numbers. Each setter writes the DTO
 * first, then raises change notifications for dependent properties such as HasValue and
 * IsSkippable, then calls SaveAnswerForQuestionInListView, which broadcasts MessagingCenter
 * messages for other listeners to persist the answer. Edit rights, display mode, preview flag and
 * the local instance id are read from the shared SurveyStore.staticInstance. The constructor
 * subscribes to attachment-removal messages, so CleanupPage must run before the instance is
 * dropped.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.FilePicker;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Services;
using TelviVo.ViewModel.Stores;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using OperatingSystem = TelviVo.DataModel.Enum.OperatingSystem;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Plugin.Permissions;
using TelviVo.DataAccess;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using TelviVo.SQLiteAccess.Interface;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Derives from SurveyQuestionVMBase&lt;string&gt;, which receives the current answer, the
    /// question and an optional previous answer; every member marked override here fills in part of
    /// that base contract.
    /// </summary>
    public class SurveyInstanceQuestionVM : SurveyQuestionVMBase<string>
    {
        /// <summary>
        /// Attached bindable property named IsValid with default true and OneWayToSource mode, so a
        /// value set on the view side flows back to the bound source rather than from it.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.CreateAttached("IsValid", typeof(bool), typeof(SurveyInstanceQuestionVM), true, BindingMode.OneWayToSource, null, null, null, null, null);

        /// <summary>
        /// Always returns a single space, whatever the question's state.
        /// </summary>
        public string RequiredFieldText { get { return " "; } }

        /// <summary>
        /// Public auto-property backing SI7workorderExists; it is assigned only in the constructor,
        /// and only for work order questions.
        /// </summary>
        public bool _sI7workorderExists{get;set;}

        /// <summary>
        /// Decides both the WorkOrderType label and which modal CreateWorkOrder opens.
        /// </summary>
        public bool SI7workorderExists { get { return _sI7workorderExists; } set { _sI7workorderExists = value; } }

        /// <summary>
        /// Read straight from QuestionDto on each access, without change notification.
        /// </summary>
        public string Prefix
        {
            get { return QuestionDto.Prefix; }
        }

        public string Suffix
        {
            get { return QuestionDto.Suffix; }
        }

        /// <summary>
        /// Public delegate field raised by the IsValid setter before the property-change
        /// notification; it is null when nothing has attached.
        /// </summary>
        public IsValidChangedEventHandler IsValidChanged;

        private string _workOrderNumberText;
        /// <summary>
        /// Holds every stored work order number joined with ", "; it is rebuilt in the constructor
        /// and after each successful CreateWorkOrder.
        /// </summary>
        public string WorkOrderNumberText
        {
            get { return _workOrderNumberText; }
            set
            {
                _workOrderNumberText = value;
                NotifyPropertyChanged(nameof(WorkOrderNumberText));
            }
        }

        private string _workOrderType;
        public string WorkOrderType
        {
            get { return _workOrderType; }
            set
            {
                _workOrderType = value;
                NotifyPropertyChanged(nameof(WorkOrderType));
            }
        }

        private bool _isWorkOrderComplete;
        /// <summary>
        /// True once WorkOrderNumberText holds any non-blank text.
        /// </summary>
        public bool IsWorkOrderComplete
        {
            get { return _isWorkOrderComplete; }
            set
            {
                _isWorkOrderComplete = value;
                NotifyPropertyChanged(nameof(IsWorkOrderComplete));
            }
        }

        /// <summary>
        /// These commands are created once in the constructor; the getter-based commands further
        /// down build a new Command object on every read.
        /// </summary>
        public ICommand ShowDateTimePickerCommand { get; protected set; }
        public ICommand ShowAdditionalQuestionsCommand { get; protected set; }
        public ICommand NewSignatureCommand { get; protected set; }
        public ICommand OpenSignatureModalCommand { get; protected set; }
        public ICommand CreateWorkOrderCommand { get; protected set; }

        /// <summary>
        /// Each execution flips HelpTextIsVisible, so one button both shows and hides the help
        /// text.
        /// </summary>
        public ICommand ShowHelpTextCommand
        {
            get { return new Command(() => { HelpTextIsVisible = !HelpTextIsVisible; }); }
        }

        public override ICommand ApplyPreviousAnswerCommand
        {
            get { return new Command(ApplyPreviousAnswer); }
        }

        public ICommand ShowPreviousAnswerDetailsCommand
        {
            get { return new Command(ShowPreviousAnswerDetails); }
        }

        private UoW _uow;
        /// <summary>
        /// Creates the unit of work on first use and reuses it afterwards; calls such as UoW.Images
        /// and UoW.Logs elsewhere go through the type name instead.
        /// </summary>
        private UoW _UoW
        {
            get { return _uow ?? (_uow = new UoW()); }
        }
        private bool _dateTimePickerToggle;
        private List<string> _errorStrings;
        private bool _isLinkQuestion;
        private bool _helpTextIsVisible;
        /// <summary>
        /// Static, so every instance shares it; QuestionGroupName returns whatever value was stored
        /// last when no group matches the current question.
        /// </summary>
        private static string _questionGroupName;
        private bool _displaySeparatorLine;
        /// <summary>
        /// Only consulted by IsValid for question types outside its fixed list.
        /// </summary>
        private bool _isValid;
        private bool _isVisible;
        private bool _isRequired;
        private bool _additionalQuestionsShown;
        private bool _additionalQuestionsRequired;
        private string _textValue;
        private string _phoneNumberText;
        private Image _signature;
        /// <summary>
        /// Holds the question description moved here by the constructor for link questions;
        /// LinkText exposes it.
        /// </summary>
        private string _link { get; set; }
        private string _dateTimeText;
        private ValueListValueVM _selectedDropDownListValue;
        private ObservableCollection<ImageSourceListItem> _imageValues;
        private ObservableCollection<DocumentSourceListItem> _documentValues;
        private ImageSource _fileIcon;
        /// <summary>
        /// Set by NewSignature and read by GetSignatureFromModal, which resets it in its finally
        /// block whether or not a signature was saved.
        /// </summary>
        private bool deletePrevSignature;
        /// <summary>
        /// Guard flag that keeps a second tap from opening the user/group modal while one is
        /// already open.
        /// </summary>
        private bool _userGroupModalIsOpen;
        /// <summary>
        /// Same guard for the work order modal in CreateWorkOrder.
        /// </summary>
        private bool _modalIsOpen;

        public SurveyInstanceQuestionVM(AnswerContentDTO answerContentDto, QuestionDTO questionDto, AnswerContentDTO previousAnswerContentDto = null)
            : base(answerContentDto, questionDto, previousAnswerContentDto)
        {
            // The collections are created before anything else, so HasImagesToDisplay,
            // HasDocumentsToDisplay and the removal handlers find lists to work on.
            _imageValues = new ObservableCollection<ImageSourceListItem>();
            _documentValues = new ObservableCollection<DocumentSourceListItem>();

            // A Line question is hidden whatever questionDto.IsVisible says.
            IsVisible = QuestionType != QuestionType.Line && questionDto.IsVisible;
            IsRequired = questionDto.IsRequired;
            DisplaySeparatorLine = true;
            Is24Hour = questionDto.Is24Hour;

            // For a link question the description text becomes the link label and the DTO's own
            // Description is emptied. For example, with ExternalLink set and Description "Site
            // map", LinkText returns "Site map" and questionDto.Description becomes "". Anything
            // that reads the same DTO later sees the empty text.
            if (!string.IsNullOrEmpty(questionDto.ExternalLink))
            {
                IsLinkQuestion = true;
                _link = questionDto.Description;
                questionDto.Description = "";
            }

            // Only work order questions query SI7Visibility, and that query is what first creates
            // the lazy unit of work.
            if (questionDto.QuestionTypeId == (int)QuestionType.WorkOrder)
            {
                SI7workorderExists = _UoW.SI7WorkOrders.SI7Visibility();
                if(SI7workorderExists)
                    WorkOrderType = "Create SI7 Work Order";
                else
                    WorkOrderType = "Create Work Order";
            }

            // Restores earlier work order numbers only when at least one varchar exists and the
            // last one is non-blank. Values "WO1" and "WO2" give the text "WO1, WO2". If the last
            // value is blank, nothing is restored even when earlier values exist.
            if (questionDto.QuestionTypeId == (int)QuestionType.WorkOrder && answerContentDto.AnswerContentVarchars.Count > 0 && !string.IsNullOrWhiteSpace(answerContentDto.AnswerContentVarchars.LastOrDefault().Value))
            {
                WorkOrderNumberText = string.Join(", ", answerContentDto.AnswerContentVarchars.Select(x => x.Value));
                IsWorkOrderComplete = !string.IsNullOrWhiteSpace(WorkOrderNumberText);
            }

            ShowAdditionalQuestionsCommand = new Command(ShowAdditionalQuestions);
            NewSignatureCommand = new Command(NewSignature);
            ShowDateTimePickerCommand = new Command(ShowDateTimePicker);
            OpenSignatureModalCommand = new Command(GetSignatureFromModal);
            CreateWorkOrderCommand = new Command(CreateWorkOrder);
            // These subscriptions stay active until CleanupPage runs UnsubscribeFromMessages.
            SubscribeToMessages();
        }

        /// <summary>
        /// Unsubscribes before the base cleanup, so no message handler runs against a page that is
        /// being torn down.
        /// </summary>
        public override void CleanupPage()
        {
            UnsubscribeFromMessages();
            base.CleanupPage();
        }

        #region Messaging

        /// <summary>
        /// Every question instance subscribes, so each removal message reaches all of them. Only
        /// the instance whose DTO holds the given document id changes anything; the others just
        /// re-raise their count notification. The same image message name is registered for two
        /// sender types. A message from an ImageSourceListItem also asks for the stored answer
        /// content to be deleted, while one from SurveyStore only updates local state.
        /// </summary>
        private void SubscribeToMessages()
        {
            MessagingCenter.Subscribe<ImageSourceListItem, int>(this, "ImageSourceListItem:UpdateImageCount", (sender, value) => UpdateImageCount(value, true));
            MessagingCenter.Subscribe<SurveyStore, int>(this, "ImageSourceListItem:UpdateImageCount", (sender, value) => UpdateImageCount(value, false));
            MessagingCenter.Subscribe<DocumentSourceListItem, int>(this, "DocumentSourceListItem:UpdateDocumentCount", (sender, value) =>
            {
                // Matches by the document id carried in the message; the entry is removed from
                // both the on-screen list and the DTO, so DocumentCount drops by one.
                var acd = AnswerContentDto.AnswerContentDocuments.FirstOrDefault(x => x.Value == value);
                if (acd != null)
                {
                    var source = DocumentValues.FirstOrDefault(x => x.DocumentId == acd.Value);
                    if (source != null)
                        DocumentValues.Remove(source);

                    AnswerContentDto.AnswerContentDocuments.Remove(acd);
                }
                NotifyPropertyChanged(nameof(DocumentCount));
            });
        }

        private void UnsubscribeFromMessages()
        {
            MessagingCenter.Unsubscribe<SurveyStore, int>(this, "ImageSourceListItem:UpdateImageCount");
            MessagingCenter.Unsubscribe<ImageSourceListItem, int>(this, "ImageSourceListItem:UpdateImageCount");
            MessagingCenter.Unsubscribe<DocumentSourceListItem, int>(this, "DocumentSourceListItem:UpdateDocumentCount");
        }

        /// <summary>
        /// Finds the DTO document entry whose id equals value, then removes the matching thumbnail
        /// and the DTO entry. For example, a message with 57 removes the ImageValues item with
        /// DocumentId 57 and the DTO entry with Value 57. Only when deleteAnswerContent is true is
        /// the id rebroadcast for deletion of stored content.
        /// </summary>
        private void UpdateImageCount(int value, bool deleteAnswerContent = false)
        {
            var acd = AnswerContentDto.AnswerContentDocuments.FirstOrDefault(x => x.Value == value);
            if (acd != null)
            {
                var source = ImageValues.FirstOrDefault(x => x.DocumentId == acd.Value);
                if (source != null)
                    ImageValues.Remove(source);

                AnswerContentDto.AnswerContentDocuments.Remove(acd);

                if (deleteAnswerContent)
                {
                    // Sends acd.Value after the entry has already left the DTO; the removed object
                    // still carries the id.
                    MessagingCenter.Send(this, "SurveyInstanceQuestionVM:DeleteAnswerContentForQuestion", acd.Value);
                }
            }
            // Raised even when nothing matched, so the view always re-reads the count.
            NotifyPropertyChanged(nameof(ImageCount));
        }

        #endregion

        public int CornerRadius
        {
            get
            {
                // Gives a larger radius on Android (14) than on any other platform (8).
                return Device.RuntimePlatform == OperatingSystem.Android ? 14 : 8;
            }
        }

        #region Score props
        /// <summary>
        /// Only single-choice Select questions with an answer can score; a multi-select checkbox
        /// question never does. HasValue is checked before AnswerContentValues[0] is read, and the
        /// score entry must match the selected value id and must not be marked not-applicable.
        /// </summary>
        public override bool HasScore
        {
            get
            {
                return QuestionType == QuestionType.Select
                    && QuestionDisplayType != QuestionDisplayType.MultiSelectCheckboxes
                    && HasValue
                    && QuestionDto.Scores.Any(x => !x.IsNotApplicable && x.ValueListValueId == AnswerContentDto.AnswerContentValues[0].Value);
            }
        }

        public override int QuestionActualScore
        {
            get
            {
                // Looks up the score entry for the selected value id. If value id 42 maps to a
                // score with Value 3, the result is 3; a null Value or no match gives 0.
                var score = QuestionDto.Scores != null && HasScore ? QuestionDto.Scores.FirstOrDefault(x => !x.IsNotApplicable && x.ValueListValueId == AnswerContentDto.AnswerContentValues[0].Value) : null;
                return score != null && score.Value != null ? (int)score.Value : 0;
            }
        }

        public override int QuestionMaxScore
        {
            get
            {
                // The maximum is taken over every applicable score with a value, not just the
                // chosen one. Scores of 1, 3 and 5 plus a not-applicable entry give 5. It is 0
                // whenever HasScore is false.
                return QuestionDto.Scores != null && HasScore ? QuestionDto.Scores.Where(x => !x.IsNotApplicable && x.Value != null).Max(x => (int)x.Value) : 0;
            }
        }

        public string QuestionScoreDisplayText
        {
            get
            {
                return SurveyService.GetScoreDisplayText(QuestionActualScore, QuestionMaxScore, "Question Score: ");
            }
        }

        public bool ShowScoringForQuestion
        {
            get
            {
                // Shown only when the store enables question scoring and this answer has a score.
                return SurveyStore.staticInstance.ShowScoringQuestion && HasScore;
            }
        }
        #endregion

        #region Free Text props
        /// <summary>
        /// Number of digits the user typed after '.', capped at DecimalPlace by SetDecimalValue;
        /// GetFreeTextValue uses it so trailing zeros the user typed stay visible.
        /// </summary>
        private int NumberOfDecimals { get; set; }
        /// <summary>
        /// True when the last typed character was '.', so the TextValue getter can put back a point
        /// that the decimal round-trip drops.
        /// </summary>
        private bool LastPlaceDecimal { get; set; }
        #endregion

        #region Date/Time props
        public bool DateTimePickerToggle
        {
            get { return _dateTimePickerToggle; }
            set
            {
                _dateTimePickerToggle = value;
                NotifyPropertyChanged(nameof(DateTimePickerToggle));
            }
        }

        /// <summary>
        /// Toggling is refused when updates are not allowed or the store has editing disabled.
        /// </summary>
        private void ShowDateTimePicker()
        {
            if (CanUpdate && SurveyStore.staticInstance.EditingEnabled)
            {
                DateTimePickerToggle = !DateTimePickerToggle;
            }
        }

        private bool _is24Hour { get; set; }
        public bool Is24Hour
        {
            get { return _is24Hour; }
            set
            {
                _is24Hour = value;
                NotifyPropertyChanged(nameof(Is24Hour));
            }
        }
        /// <summary>
        /// Before completion (Completed is null) the store's CanUpdate decides; after completion
        /// only ModifyCompleted allows changes.
        /// </summary>
        public bool CanUpdate
        {
            get
            {
                if (SurveyStore.staticInstance.SurveyInstanceHydrateDto.Completed == null)
                    return SurveyStore.staticInstance.CanUpdate;
                return SurveyStore.staticInstance.ModifyCompleted;
            }
        }

        public bool CanComplete
        {
            get
            {
                return SurveyStore.staticInstance.CanComplete;
            }
        }
        #endregion

        #region SurveyInstanceQuestionVM Base implementations
        public override List<string> ErrorStrings
        {
            get { return _errorStrings; }
            set
            {
                _errorStrings = value;
                NotifyPropertyChanged(nameof(ErrorStrings));
            }
        }

        public override bool HasHelpText
        {
            get
            {
                // Link questions never report ordinary help text, even when HelpText is set;
                // HasLinkHelpText ignores the link and checks only the text.
                return string.IsNullOrEmpty(QuestionDto.ExternalLink) && !string.IsNullOrWhiteSpace(QuestionDto.HelpText);
            }
        }

        public override bool HasLinkHelpText
        {
            get
            {
                return !string.IsNullOrWhiteSpace(QuestionDto.HelpText);
            }
        }

        public override bool IsLinkQuestion
        {
            get { return _isLinkQuestion; }
            set { _isLinkQuestion = value; NotifyPropertyChanged(nameof(IsLinkQuestion)); }
        }

        public override bool HelpTextIsVisible
        {
            get { return _helpTextIsVisible; }
            set
            {
                _helpTextIsVisible = value;
                NotifyPropertyChanged(nameof(HelpTextIsVisible));
            }
        }

        public override bool IsSkippable
        {
            get
            {
                // When the survey cannot be updated the question is always skippable.
                if (!CanUpdate)
                {
                    return true;
                }

                // Otherwise only a required question without an answer is skippable: required and
                // empty gives true, optional and empty gives false.
                return IsRequired && !HasValue;
            }
        }

        public override bool HasValue
        {
            get
            {
                // Answer detection is left to SurveyService and depends on both the question type
                // and the display type.
                return SurveyService.QuestionHasAnswer(QuestionType, QuestionDisplayType, AnswerContentDto);
            }
        }

        public override bool DisplayApplyPreviousAnswerButton
        {
            get
            {
                // File, image and signature questions never offer the apply button; any other type
                // depends on the store flag and on the survey allowing previous answers to be
                // populated.
                if (QuestionType.Equals(QuestionType.File) || QuestionType.Equals(QuestionType.Image) || QuestionType.Equals(QuestionType.Signature))
                {
                    return false;
                }
                return SurveyStore.staticInstance.ShowPreviousAnswers && SurveyStore.staticInstance.SurveyDto.PopulatePreviousAnswers == (int)PopulatePreviousAnswersType.Allow;
            }
        }

        public override bool DisplayPreviousAnswer
        {
            get
            {
                // The exclusion list differs from the apply button's: image, signature and work
                // order are hidden here, while file questions can still show a previous answer.
                return QuestionType != QuestionType.Image
                    && QuestionType != QuestionType.Signature
                    && QuestionType != QuestionType.WorkOrder
                    && PreviousAnswerHasValue
                    && SurveyStore.staticInstance.SurveyDto.PopulatePreviousAnswers != (int)PopulatePreviousAnswersType.Hide;

            }
        }

        public bool PreviousAnswerHasValue
        {
            get
            {
                return PreviousAnswerContentDto != null && SurveyService.QuestionHasAnswer(QuestionType, QuestionDisplayType, PreviousAnswerContentDto);
            }
        }

        public string PreviousAnswerDisplayValue
        {
            get
            {
                // Returns an empty string rather than formatting when there is no previous answer.
                if (!PreviousAnswerHasValue)
                {
                    return "";
                }
                return SurveyService.AnswerValueToString(QuestionDto, QuestionType, PreviousAnswerContentDto, ValueList, AllUserGroups);
            }
        }

        public string QuestionGroupName
        {
            get
            {
                // Top-level groups are searched first and give their Name; only when none matches
                // are child groups searched, and those give their Title.
                var rootGroup =
                    SurveyStore.staticInstance
                        .MasterQuestionGroupList
                        .FirstOrDefault(x => x.QuestionGroupId == QuestionDto.QuestionGroupId);

                if (rootGroup == null)
                {
                    var questionGroup = SurveyStore
                        .staticInstance
                        .MasterQuestionGroupList
                        .SelectMany(x => x.ChildGroups)
                        .FirstOrDefault(x => x.QuestionGroupId == QuestionDto.QuestionGroupId);

                    // When no group at either level matches, _questionGroupName keeps its earlier
                    // value.
                    if (questionGroup != null)
                    {
                        _questionGroupName = questionGroup.Title;
                    }
                }
                else
                {
                    _questionGroupName = rootGroup.Name;
                }

                return _questionGroupName;
            }
        }

        public override bool DisplaySeparatorLine
        {
            get { return _displaySeparatorLine; }
            set
            {
                _displaySeparatorLine = value;
                NotifyPropertyChanged(nameof(DisplaySeparatorLine));
            }
        }

        public override bool IsValid
        {
            get
            {
                // Each listed type always reports true. Only other types depend on _isValid, so
                // setting false on a listed type still leaves the getter returning true.
                return QuestionType == QuestionType.Line ||
                    QuestionType == QuestionType.Image ||
                    QuestionType == QuestionType.Select ||
                    QuestionType == QuestionType.Signature ||
                    QuestionType == QuestionType.Time ||
                    QuestionType == QuestionType.Date ||
                    QuestionType == QuestionType.File ||
                    QuestionType == QuestionType.UserGroup ||
                    QuestionType == QuestionType.WorkOrder ||
                    _isValid;
            }
            set
            {
                _isValid = value;
                // Handlers attached to IsValidChanged run before bound views are notified.
                IsValidChanged?.Invoke(this, new IsValidEventArgs { IsValid = value });
                NotifyPropertyChanged(nameof(IsValid));
            }
        }

        public override bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                NotifyPropertyChanged(nameof(IsVisible));
            }
        }

        public override bool IsRequired
        {
            get { return _isRequired; }
            set
            {
                _isRequired = value;
                NotifyPropertyChanged(nameof(IsRequired));
            }
        }

        /// <summary>
        /// A table repeater (sub survey) shows its button to show or hide the sub-survey questions
        /// it adds, hidden at first.
        /// </summary>
        public override bool HasAdditionalQuestions
        {
            get
            {
                // Requires both a Select or SubSurvey type and a SubSurveyId; a SubSurveyId on any
                // other type is ignored.
                return (QuestionType == QuestionType.Select || QuestionType == QuestionType.SubSurvey)
                       && QuestionDto.SubSurveyId != null;
            }
        }

        public override bool AdditionalQuestionsShown
        {
            get { return _additionalQuestionsShown; }
            set
            {
                _additionalQuestionsShown = value;
                NotifyPropertyChanged(nameof(AdditionalQuestionsShown));
            }
        }

        public override bool AdditionalQuestionsRequired
        {
            get { return _additionalQuestionsRequired; }
            set
            {
                _additionalQuestionsRequired = value;
                NotifyPropertyChanged(nameof(AdditionalQuestionsRequired));
            }
        }

        /// <summary>
        /// Set true when a getter fills in a default (TextValue, DateValue, TimeValue) and false
        /// when the user sets a value; TimeValue reads it to decide how to convert the stored time.
        /// </summary>
        public override bool IsDefaultAnswer
        {
            get;
            set;
        }
        #endregion

        #region FreeText

        public string PlaceholderText
        {
            get
            {
                // Only Text questions show their default answer as the placeholder.
                if (QuestionDto.QuestionTypeId == (int)QuestionType.Text)
                {
                    if (!string.IsNullOrWhiteSpace(QuestionDto.DefaultAnswer))
                    {
                        return QuestionDto.DefaultAnswer;
                    }
                }

                // Otherwise the enum name is appended, so an Email question shows "Answer Here
                // Email".
                return $"Answer Here {((QuestionType)QuestionDto.QuestionTypeId)}";
            }
        }

        public string TextValue
        {
            set
            {
                // Null input and input equal to the last read value are ignored, so re-binding the
                // same text doesn't trigger a save.
                if (value != null && value != _textValue)
                {
                    // Must be computed before SetFreeTextValue. Typing "12." stores 12 and sets
                    // this flag, so the getter can return "12." again when DecimalPlace is above
                    // zero.
                    LastPlaceDecimal = QuestionDto.QuestionTypeId == (int)QuestionType.Numeric && value.Length > 0 && value[value.Length - 1] == '.';
                    SetFreeTextValue(value);
                    IsDefaultAnswer = false;
                    if (QuestionDto.QuestionTypeId == (int)QuestionType.Numeric && value != null)
                    {
                        // Numeric answers can drive rules, so each change asks listeners to re-run
                        // rules and actions.
                        MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ProcessRulesAndActions");
                    }

                    NotifyPropertyChanged(nameof(TextValue));
                    NotifyPropertyChanged(nameof(HasValue));
                    NotifyPropertyChanged(nameof(IsSkippable));
                    SaveAnswerForQuestionInListView();
                }
            }
            get
            {
                // Reading the property has a side effect. For a Text question with a default
                // answer and a null stored value, the default is written into the DTO and marked
                // as default, which is how the default becomes the saved answer.
                if (QuestionDto.QuestionTypeId == (int)QuestionType.Text && (!string.IsNullOrWhiteSpace(QuestionDto.DefaultAnswer) && AnswerContentDto.AnswerContentVarchars[0].Value == null))
                {
                    SetFreeTextValue(QuestionDto.DefaultAnswer);
                    IsDefaultAnswer = true;
                }
                _textValue = GetFreeTextValue();
                // The point is added back only for Numeric questions whose DecimalPlace is above
                // zero and whose last keystroke was '.'.
                return _textValue + (QuestionDto.QuestionTypeId == (int)QuestionType.Numeric && QuestionDto.DecimalPlace != null && QuestionDto.DecimalPlace > 0 && LastPlaceDecimal ? "." : "");
            }
        }
        #endregion

        #region Phone Number
        public string PhoneNumberText
        {
            set
            {
                // The raw input is kept for display, but only digits are stored: "(555) 123-4567"
                // is saved as "5551234567". A null value skips the store step, yet the
                // notifications and save still run.
                _phoneNumberText = value;
                if (_phoneNumberText != null)
                {
                    var maskedValue = Regex.Replace(value, "[^\\d]", "");
                    SetFreeTextValue(maskedValue);
                }
                NotifyPropertyChanged(nameof(PhoneNumberText));
                NotifyPropertyChanged(nameof(HasValue));
                NotifyPropertyChanged(nameof(IsSkippable));
                SaveAnswerForQuestionInListView();
            }
            get
            {
                if (QuestionType != QuestionType.Phone)
                {
                    // Non-phone questions always return an empty string.
                    return "";
                }

                // Stored digits are loaded only while no local text exists, so text being typed
                // isn't replaced by the saved digits.
                if (string.IsNullOrEmpty(_phoneNumberText) && SurveyService.QuestionHasAnswer(QuestionType, QuestionDisplayType, AnswerContentDto))
                {
                    _phoneNumberText = AnswerContentDto?.AnswerContentVarchars?.FirstOrDefault()?.Value ?? "";
                }

                return _phoneNumberText;
            }
        }
        #endregion

        #region Date/Time Props
        public DateTime MaxDate
        {
            get
            {
                // DateTime.Parse throws a FormatException when MaxValue is set but can't be
                // parsed; a null MaxValue gives DateTime.MaxValue, which means no upper limit.
                if (QuestionDto.MaxValue != null)
                {
                    return DateTime.Parse(QuestionDto.MaxValue);
                }

                return DateTime.MaxValue;
            }
        }

        public DateTime MinDate
        {
            get
            {
                // Same rule for MinValue, with DateTime.MinValue as the open lower bound.
                if (QuestionDto.MinValue != null)
                {
                    return DateTime.Parse(QuestionDto.MinValue);
                }

                return DateTime.MinValue;
            }
        }
        #endregion

        #region Signature Props
        public Image Signature
        {
            get { return _signature; }
            // Only HasValue and IsSkippable are notified, and a save happens only for a non-null
            // image.
            set
            {
                _signature = value;
                NotifyPropertyChanged(nameof(HasValue));
                NotifyPropertyChanged(nameof(IsSkippable));

                if (value != null)
                {
                    SaveAnswerForQuestionInListView();
                }
            }
        }
        #endregion

        #region Link Props
        public string LinkText
        {
            get { return _link; }
        }

        #endregion

        #region Date/Time Values

        public string DateTimeText
        {
            get { return _dateTimeText; }
            set
            {
                _dateTimeText = value;
                NotifyPropertyChanged(nameof(DateTimeText));
            }
        }

        private bool DefaultAnswerIsCurrent
        {
            get
            {
                // Matches "current" in any letter case, for example "Current" or "CURRENT".
                return !string.IsNullOrEmpty(QuestionDto.DefaultAnswer) && QuestionDto.DefaultAnswer.Equals("current", StringComparison.OrdinalIgnoreCase);
            }
        }

        private void ApplyDefaultDate(DateTime date)
        {
            // The DateTime converts implicitly to a DateTimeOffset when stored.
            AnswerContentDto.AnswerContentDatetimeoffsets[0].Value = date;
            DateTimeText = AnswerContentDto.AnswerContentDatetimeoffsets[0].Value.ToString(DateTimeConverter.DateFormatConversion());
            IsDefaultAnswer = true;
        }

        public DateTime DateValue
        {
            get
            {
                // Non-date questions and answers without an offset slot return the current local
                // time and change nothing.
                if (QuestionType != QuestionType.Date || AnswerContentDto.AnswerContentDatetimeoffsets.Count == 0)
                {
                    return DateTime.Now.ToLocalTime();
                }

                // A stored DateTime.MinValue means the date is unanswered; the branches below
                // choose a starting value.
                if (AnswerContentDto.AnswerContentDatetimeoffsets[0].Value.DateTime == DateTime.MinValue)
                {
                    DateTime limit;
                    // If today is before the parseable minimum, the minimum is shown; with a
                    // "current" default it is also stored, so the answer can't start outside the
                    // allowed range.
                    if (!string.IsNullOrWhiteSpace(QuestionDto.MinValue) && DateTime.TryParse(QuestionDto.MinValue, out limit)
                        && DateTime.Compare(DateTime.Now.ToLocalTime(), limit) < 0)
                    {
                        if (DefaultAnswerIsCurrent)
                        {
                            ApplyDefaultDate(limit);
                        }
                        return limit;
                    }

                    // Likewise, if today is past the parseable maximum, the maximum is used.
                    if (!string.IsNullOrWhiteSpace(QuestionDto.MaxValue) && DateTime.TryParse(QuestionDto.MaxValue, out limit)
                        && DateTime.Compare(DateTime.Now.ToLocalTime(), limit) > 0)
                    {
                        if (DefaultAnswerIsCurrent)
                        {
                            ApplyDefaultDate(limit);
                        }
                        return limit;
                    }

                    // Inside the range, today is used; with a "current" default it is first passed
                    // through the platform localization service, then stored.
                    var today = DateTime.Now.ToLocalTime();
                    if (DefaultAnswerIsCurrent)
                    {
                        today = DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(today.ToUniversalTime());
                        ApplyDefaultDate(today);
                    }
                    return today;
                }

                // For an answered date, the getter also refreshes DateTimeText as a side effect.
                DateTimeText = AnswerContentDto.AnswerContentDatetimeoffsets[0].Value.ToString(DateTimeConverter.DateFormatConversion());
                return AnswerContentDto.AnswerContentDatetimeoffsets[0].Value.DateTime;
            }
        }

        public DateTime SelectedDate
        {
            set
            {
                // DateTime.MinValue is treated as "no selection" and returns at once;
                // ResetDateTimeValues relies on this. A missing offset slot also stops the write.
                if (value == DateTime.MinValue || AnswerContentDto.AnswerContentDatetimeoffsets.Count == 0)
                {
                    return;
                }

                // Only the date part is kept; any time of day from the picker is dropped.
                AnswerContentDto.AnswerContentDatetimeoffsets[0].Value = new DateTimeOffset(value.Date);
                DateTimeText = value.ToString(DateTimeConverter.DateFormatConversion());
                IsDefaultAnswer = false;
                NotifyPropertyChanged(nameof(DateValue));
                NotifyPropertyChanged(nameof(HasValue));
                NotifyPropertyChanged(nameof(IsSkippable));
                SaveAnswerForQuestionInListView();
            }
        }

        /// <summary>
        /// Set by SelectedTime and consumed by the next TimeValue read, which then converts the
        /// stored value with ConvertUTC and clears the flag.
        /// </summary>
        private bool isTimeSelected { get; set; }

        public TimeSpan TimeValue
        {
            get
            {
                var localization = DependencyService.Get<IDateTimeLocalization>();
                // Non-time questions, or answers without a slot, show the localized current time
                // and store nothing.
                if (QuestionType != QuestionType.Time || AnswerContentDto.AnswerContentDatetimeoffsets.Count == 0)
                {
                    return localization.GetLocalizedDateTime(DateTime.Now.ToUniversalTime()).TimeOfDay;
                }

                var time = DateTime.Now;
                var answer = AnswerContentDto.AnswerContentDatetimeoffsets[0];
                // For an unanswered time, only a "current" default writes anything: the current
                // time is stored as UTC and flagged as default. Without that default the localized
                // current time is returned and the DTO stays untouched.
                if (answer.Value.DateTime == DateTime.MinValue)
                {
                    if (!DefaultAnswerIsCurrent)
                    {
                        return localization.GetLocalizedDateTime(DateTime.Now.ToUniversalTime()).TimeOfDay;
                    }

                    answer.Value = new DateTimeOffset(DateTime.Today.Add(DateTime.Now.ToLocalTime().TimeOfDay).ToUniversalTime());
                    time = localization.GetLocalizedDateTime(answer.Value.DateTime);
                    IsDefaultAnswer = true;
                }

                // For a user-entered value, time starts as the stored clock time and the stored
                // offset is normalised to UTC.
                if (!IsDefaultAnswer)
                {
                    time = answer.Value.DateTime;
                    answer.Value = answer.Value.ToUniversalTime();
                }

                // Right after a pick, the stored value goes through ConvertUTC and time keeps the
                // picked clock time; on any other read, time is recomputed by localizing the
                // stored value.
                if (isTimeSelected)
                {
                    answer.Value = localization.ConvertUTC(answer.Value);
                    isTimeSelected = false;
                }
                else
                {
                    time = localization.GetLocalizedDateTime(answer.Value.DateTime);
                }

                // Formats with the 24-hour pattern or the 12-hour pattern, so 14:05 shows as
                // "14:05" or "02:05 PM"; the AM/PM designator comes from the current culture.
                DateTimeText = time.ToString(Is24Hour ? "HH:mm" : "hh:mm tt");
                return time.TimeOfDay;
            }
        }

        public DateTime SelectedTime
        {
            set
            {
                if (value == DateTime.MinValue || AnswerContentDto.AnswerContentDatetimeoffsets.Count == 0)
                {
                    return;
                }

                // The offset is built from only the hours and minutes of the service's
                // BaseUtcOffset; a base offset of -5:30 gives TimeSpan(-5, -30, 0).
                var timeZone = DependencyService.Get<IDateTimeLocalization>().HoursAndMin();
                var offset = new TimeSpan(timeZone.BaseUtcOffset.Hours, timeZone.BaseUtcOffset.Minutes, 0);
                // The DateTimeOffset constructor throws when a Local or Utc kind disagrees with
                // the given offset, so the kind is set to Unspecified first.
                AnswerContentDto.AnswerContentDatetimeoffsets[0].Value = new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), offset);
                DateTimeText = value.ToString(Is24Hour ? "HH:mm" : "hh:mm tt");
                IsDefaultAnswer = false;
                // Flags the next TimeValue read to skip re-localizing and to convert the stored
                // value instead.
                isTimeSelected = true;
                NotifyPropertyChanged(nameof(TimeValue));
                NotifyPropertyChanged(nameof(HasValue));
                NotifyPropertyChanged(nameof(IsSkippable));
                SaveAnswerForQuestionInListView();
            }
        }

        public void ResetDateTimeValues()
        {
            // Both setters return at their DateTime.MinValue guard, so the stored offsets are not
            // cleared here; only DateTimeText is emptied and the two getters are re-read.
            SelectedDate = DateTime.MinValue;
            SelectedTime = DateTime.MinValue;
            DateTimeText = "";
            NotifyPropertyChanged(nameof(DateValue));
            NotifyPropertyChanged(nameof(TimeValue));
        }

        #endregion

        #region List Values

        public ValueListValueVM SelectedDropDownListValue
        {
            get
            {
                // A stored id above zero wins and is looked up in DisplayListValues, giving null
                // if that id is not listed; otherwise the last local selection is returned.
                if (AnswerContentDto.AnswerContentValues.Count > 0 && AnswerContentDto.AnswerContentValues[0].Value > 0)
                {
                    return DisplayListValues.FirstOrDefault(x => x.ValueListValue.ValueListValueId == AnswerContentDto.AnswerContentValues[0].Value);
                }

                return _selectedDropDownListValue;
            }
            set
            {
                _selectedDropDownListValue = value;
                // The old id is captured before any write so the change checks below can compare
                // against it.
                var previousValue = AnswerContentDto?.AnswerContentValues[0]?.Value;

                // The id is written, and rules and additional questions are re-processed, only
                // when a value slot exists and a value was chosen; clearing the selection changes
                // nothing in the DTO.
                if (AnswerContentDto.AnswerContentValues.Count > 0 && _selectedDropDownListValue != null)
                {
                    AnswerContentDto.AnswerContentValues[0].Value = _selectedDropDownListValue.ValueListValue.ValueListValueId;
                    MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ProcessRulesAndActions");
                    MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ProcessAdditionalQuestions");
                }

                NotifyPropertyChanged(nameof(SelectedDropDownListValue));
                NotifyPropertyChanged(nameof(HasValue));
                NotifyPropertyChanged(nameof(IsSkippable));
                NotifyPropertyChanged(nameof(HasScore));
                NotifyPropertyChanged(nameof(QuestionActualScore));
                NotifyPropertyChanged(nameof(QuestionScoreDisplayText));
                NotifyPropertyChanged(nameof(ShowScoringForQuestion));

                // Group totals are refreshed only when the new selection carries a score.
                if (HasScore)
                {
                    MessagingCenter.Send(this, "SurveyInstanceQuestionVM:UpdateScoreForGroup");
                }

                // A previous id of 0 means this is the first answer. If a non-null value then
                // changes the id, this call and the next both run, so the answer is saved twice.
                if (previousValue == 0)
                {
                    SaveAnswerForQuestionInListView();
                }

                if (value != null && AnswerContentDto?.AnswerContentValues[0]?.Value != previousValue)
                {
                    SaveAnswerForQuestionInListView();
                }
            }
        }

        public ValueListValueVM SelectedListValue
        {
            set
            {
                // Selection is ignored without a store, without update rights or while editing is
                // disabled.
                if (SurveyStore.staticInstance == null || !CanUpdate || !SurveyStore.staticInstance.EditingEnabled)
                {
                    return;
                }

                // Only Select questions react, and a null value is ignored; the property has no
                // getter, so it acts purely as a selection input.
                if (QuestionType != QuestionType.Select || value == null)
                {
                    return;
                }

                if (QuestionDisplayType == QuestionDisplayType.RadioButtons)
                {
                    OnRadioButtonListSelectionChanged(value);
                    NotifyPropertyChanged(nameof(HasScore));
                    NotifyPropertyChanged(nameof(QuestionActualScore));
                    NotifyPropertyChanged(nameof(QuestionScoreDisplayText));
                    NotifyPropertyChanged(nameof(ShowScoringForQuestion));

                    if (HasScore)
                    {
                        MessagingCenter.Send(this, "SurveyInstanceQuestionVM:UpdateScoreForGroup");
                    }

                    // In single-question mode a radio pick moves straight to the next question,
                    // and that happens before the save call at the end of this setter.
                    if (SurveyStore.staticInstance.SurveyDto.MobileDisplayModeTypeId == (int)MobileDisplayModeType.SingleQuestion)
                    {
                        QuestionAnswerPageVM.Instance.Next();
                    }
                }

                if (QuestionDisplayType == QuestionDisplayType.MultiSelectCheckboxes)
                {
                    OnMultiSelectListSelectionChanged(value);
                }

                NotifyPropertyChanged(nameof(SelectedListValue));
                NotifyPropertyChanged(nameof(HasValue));
                NotifyPropertyChanged(nameof(IsSkippable));
                SaveAnswerForQuestionInListView();
            }
        }

        private void OnRadioButtonListSelectionChanged(ValueListValueVM selectedValue)
        {
            // Every item is cleared first, so only the newly chosen radio value is marked
            // selected.
            foreach (var listValue in DisplayListValues)
            {
                listValue.IsSelected = false;
            }

            if (AnswerContentDto.AnswerContentValues.Count > 0 && selectedValue != null)
            {
                selectedValue.IsSelected = true;
                // Radio answers always live in the first value slot, overwriting any earlier
                // choice.
                AnswerContentDto.AnswerContentValues[0].Value = selectedValue.ValueListValue.ValueListValueId;
            }

            MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ProcessRulesAndActions");
            MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ProcessAdditionalQuestions");
        }

        private void OnMultiSelectListSelectionChanged(ValueListValueVM selectedValue)
        {
            var selectedId = selectedValue.ValueListValue.ValueListValueId;

            // An item that isn't selected is being selected. The first slot is reused only while
            // it still holds 0; otherwise a new entry is appended. Starting from [0], picking 7
            // gives [7], and picking 9 then gives [9]... rather [7, 9].
            if (!selectedValue.IsSelected)
            {
                selectedValue.IsSelected = true;
                if (AnswerContentDto.AnswerContentValues.Count > 0 && AnswerContentDto.AnswerContentValues.First().Value == 0)
                {
                    AnswerContentDto.AnswerContentValues.First().Value = selectedId;
                }
                else
                {
                    AnswerContentDto.AnswerContentValues.Add(new AnswerContentValueDTO { AnswerContentId = AnswerContentDto.AnswerContentId, Value = selectedId });
                }
            }
            else
            {
                selectedValue.IsSelected = false;
                // Deselecting removes the first DTO entry with that id. When none exists,
                // List.Remove gets null and just returns false.
                AnswerContentDto.AnswerContentValues.Remove(AnswerContentDto.AnswerContentValues.FirstOrDefault(x => x.Value == selectedId));

                var surveyInstance = new SurveyInstanceHydrateDTO();
                // With a local instance, its saved JSON is read from SQLite; otherwise an empty
                // DTO is searched, which never contains the value.
                if (SurveyStore.staticInstance.LocalSurveyInstanceId != 0)
                {
                    surveyInstance = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(SurveyStore.staticInstance.LocalSurveyInstanceId).Data);
                }

                // Finds the answer content for this master question that still holds the
                // deselected id, so the copy saved on the device drops it as well.
                var storedValue = surveyInstance.AnswerContents
                    .FirstOrDefault(ac => ac.MasterQuestionId == AnswerContentDto.MasterQuestionId && ac.AnswerContentValues.Any(v => v.Value == selectedId))?
                    .AnswerContentValues
                    .FirstOrDefault(v => v.Value == selectedId);

                if (storedValue == null)
                {
                    // If the saved copy doesn't hold the id, the method returns here and the rules
                    // and additional-question messages at the end are not sent.
                    return;
                }

                surveyInstance.AnswerContents
                    .FirstOrDefault(ac => ac.MasterQuestionId == AnswerContentDto.MasterQuestionId && ac.AnswerContentValues.Any(v => v.Value == selectedId))
                    .AnswerContentValues
                    .Remove(storedValue);

                // The edited instance is written back to local storage, keeping it in step with
                // the DTO change.
                _UoW.SurveyInstances.UpdateLocalSurveyInstance(SurveyStore.staticInstance.LocalSurveyInstanceId, surveyInstance, true, 0);
            }

            MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ProcessRulesAndActions");
            MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ProcessAdditionalQuestions");
        }

        /// <summary>
        /// Only clears the on-screen selection flags; the DTO values are left as they are.
        /// </summary>
        public void ResetSelectList()
        {
            foreach (var listValue in DisplayListValues)
            {
                listValue.IsSelected = false;
            }
        }

        #endregion

        #region Free Text Values

        public string GetFreeTextValue()
        {
            switch ((QuestionType)QuestionDto.QuestionTypeId)
            {
                case QuestionType.Text:
                case QuestionType.TextArea:
                case QuestionType.Email:
                case QuestionType.Phone:
                case QuestionType.WorkOrder:
                    // Every text-like type reads the first varchar slot.
                    return AnswerContentDto.AnswerContentVarchars.FirstOrDefault().Value;

                case QuestionType.Numeric:
                    // Value is a decimal, and HasValue is read from the same answer object.
                    var answer = AnswerContentDto.AnswerContentDecimals.FirstOrDefault();
                    var number = answer.Value;
                    // Counts significant decimals in the stored number: with a "G" string of
                    // "1234.50", trimming zeros leaves "5", so decimalCount is 1. The split looks
                    // only for '.', so under a culture whose decimal separator differs the count
                    // is 0 and NumberOfDecimals alone decides.
                    var parts = number.ToString("G").Split('.');
                    var decimalCount = parts.Length > 1 ? parts[1].TrimEnd('0').Length : 0;
                    // Uses whichever is larger, the stored decimals or the digits the user typed.
                    // With decimalCount 1 and NumberOfDecimals 2 the format is "N2", giving
                    // "1,234.50" with culture grouping.
                    var format = "N" + Math.Max(decimalCount, NumberOfDecimals);

                    // Zero with HasValue false shows as an empty box instead of "0".
                    if (number == decimal.Zero && !answer.HasValue)
                    {
                        return "";
                    }

                    // Without comma formatting an empty format string is used, which is the
                    // general format: "1234.50".
                    return number.ToString(QuestionDto.IsCommaFormatted ? format : "");

                default:
                    // Every other question type has no free text and returns an empty string.
                    return "";
            }
        }

        public void SetFreeTextValue(string value)
        {
            switch ((QuestionType)QuestionDto.QuestionTypeId)
            {
                case QuestionType.Text:
                case QuestionType.TextArea:
                case QuestionType.Email:
                case QuestionType.Phone:
                case QuestionType.WorkOrder:
                    // Text-like answers overwrite the first varchar slot; no other slot is
                    // touched.
                    AnswerContentDto.AnswerContentVarchars[0].Value = value;
                    break;

                case QuestionType.Numeric:
                    SetDecimalValue(value);
                    // Types outside both groups ignore the call.
                    break;
            }
        }

        private void SetDecimalValue(string value)
        {
            var answer = AnswerContentDto.AnswerContentDecimals.FirstOrDefault();

            // An empty string stores zero and returns before NumberOfDecimals is reset, so the
            // previous digit count stays.
            if (value == "")
            {
                answer.Value = decimal.Zero;
                return;
            }

            // Counts typed decimals even when parsing then fails, so the display width follows
            // what the user typed.
            NumberOfDecimals = 0;
            var parts = value.Split('.');
            if (parts.Length > 1)
            {
                NumberOfDecimals = parts[1].Length;
            }

            decimal parsed;
            // Input that doesn't parse leaves the stored value unchanged.
            if (!decimal.TryParse(value, out parsed))
            {
                return;
            }

            // The count of typed decimals is capped at DecimalPlace, with null read as 0.
            var decimalPlaces = QuestionDto.DecimalPlace ?? 0;
            if (NumberOfDecimals > decimalPlaces)
            {
                NumberOfDecimals = decimalPlaces;
            }

            if (decimalPlaces > 0)
            {
                // Truncates rather than rounds: with DecimalPlace 2, "3.14159" becomes 314.159 ×
                // 100, truncated to 314, then divided back to 3.14. Any exception here, such as
                // decimal overflow on a huge input, is swallowed and the old value stays.
                var factor = (int)Math.Pow(10, decimalPlaces);
                try
                {
                    answer.Value = Math.Truncate(parsed * factor) / factor;
                }
                catch
                {
                }
            }
            else
            {
                // With no decimal places allowed, "7.9" is stored as 7.
                answer.Value = Math.Truncate(parsed);
            }
        }

        #endregion

        #region CameraProps

        public int ImageCount
        {
            get
            {
                if (QuestionType != QuestionType.Image)
                {
                    return 0;
                }

                // Only ids above zero count, so a placeholder entry holding 0 is not counted;
                // non-image questions always report 0.
                return AnswerContentDto.AnswerContentDocuments.Where(x => x.Value > 0).Count();
            }
        }

        public int DocumentCount
        {
            get
            {
                if (QuestionType != QuestionType.File)
                {
                    return 0;
                }

                // Same counting rule, for File questions only.
                return AnswerContentDto.AnswerContentDocuments.Where(x => x.Value > 0).Count();
            }
        }

        public bool HasImagesToDisplay
        {
            get
            {
                // Counts loaded thumbnails, not DTO entries, so it can differ from ImageCount
                // while thumbnails are still being added on the main thread.
                return ImageValues.Count > 0;
            }
        }

        public ObservableCollection<ImageSourceListItem> ImageValues
        {
            get { return _imageValues; }
            set
            {
                _imageValues = value;
                NotifyPropertyChanged(nameof(ImageValues));
            }
        }

        public bool HasDocumentsToDisplay
        {
            get
            {
                return _documentValues.Count > 0;
            }
        }

        public ObservableCollection<DocumentSourceListItem> DocumentValues
        {
            get { return _documentValues; }
            set
            {
                _documentValues = value;
                NotifyPropertyChanged(nameof(DocumentValues));
            }
        }

        public ICommand CaptureImageCommand
        {
            get { return new Command(CaptureImage); }
        }

        public ICommand FindImageCommand
        {
            get { return new Command(FindImage); }
        }

        public ICommand FindDocumentCommand
        {
            get { return new Command(FindDocument); }
        }

        public ICommand LinkTapCommand
        {
            get
            {
                return new Command(() => {
                    // The link opens only when ExternalLink passes the well-formed check;
                    // otherwise the tap does nothing.
                    if (Uri.IsWellFormedUriString(QuestionDto.ExternalLink, UriKind.RelativeOrAbsolute))
                    {
                        Device.OpenUri(new Uri(QuestionDto.ExternalLink));
                    }
                });
            }
        }

        public ICommand RemoveImageCommand
        {
            get { return new Command(RemoveImage); }
        }

        private void RemoveImage(object obj)
        {
        }


        private async Task<bool> CheckCameraAndAlbumPermissions()
        {
            // Camera and storage are checked one after another, and each is requested only when it
            // isn't already granted.
            var cameraPermissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (cameraPermissionStatus != PermissionStatus.Granted)
            {
                var requestResults = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                // If the request result lacks the key, the status from the earlier check is kept.
                if (requestResults.ContainsKey(Permission.Camera))
                {
                    cameraPermissionStatus = requestResults[Permission.Camera];
                }
            }

            var storagePermissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (storagePermissionStatus != PermissionStatus.Granted)
            {
                var requestResults = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                if (requestResults.ContainsKey(Permission.Storage))
                {
                    storagePermissionStatus = requestResults[Permission.Storage];
                }
            }


            // Both permissions must be granted; either one missing gives false.
            return cameraPermissionStatus == PermissionStatus.Granted && storagePermissionStatus == PermissionStatus.Granted;
        }

        private async Task<bool> CheckForStoragePermissions()
        {
            // Same check-then-request pattern, for storage alone.
            var storagePermissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (storagePermissionStatus != PermissionStatus.Granted)
            {
                var requestResults = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                if (requestResults.ContainsKey(Permission.Storage))
                {
                    storagePermissionStatus = requestResults[Permission.Storage];
                }
            }

            return storagePermissionStatus == PermissionStatus.Granted;
        }


        public async void CaptureImage()
        {
            try
            {
                // Capture is also allowed without update rights when the last completed instance
                // is the local one being viewed.
                if (CanUpdate || SurveyStore.staticInstance.LastCompletedInstance.SurveyInstanceId == SurveyStore.staticInstance.LocalSurveyInstanceId)
                {
                    var hasPermissions = await CheckCameraAndAlbumPermissions();
                    if (!hasPermissions)
                    {
                        NotificationService.DialogService.PresentOKAlert("Camera Permissions", "Unable to access the device camera and photo storage.", "Ok");
                        return;
                    }

                    if (!MediaPicker.IsCaptureSupported)
                    {
                        NotificationService.DialogService.PresentOKAlert("Camera Access", "Unable to initialize the device's camera, please try again.", "Ok");
                        return;
                    }
                    var file = await MediaPicker.CapturePhotoAsync();
                    // A null file means no photo was taken, and nothing is saved.
                    if (file != null)
                    {
                        NotificationService.DialogService.ShowLoading("Saving Image");

                        // The save runs on a background task. SaveImageAndCreateThumbnail posts
                        // its list changes to the main thread, and the notifications follow the
                        // save.
                        await Task.Run(() =>
                        {
                            SaveImageAndCreateThumbnail(file, true);
                            SaveAnswerForQuestionInListView();
                            NotifyPropertyChanged(nameof(ImageValues));
                            NotifyPropertyChanged(nameof(HasImagesToDisplay));
                            NotifyPropertyChanged(nameof(ImageCount));
                            NotifyPropertyChanged(nameof(HasValue));
                            NotifyPropertyChanged(nameof(IsSkippable));
                            NotificationService.DialogService.HideLoading();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                var props = new Dictionary<string, string> {
                    { "Analytics Message", "Exception in SurveyInstanceQuestionVM method CaptureImage." }};
                // Failures are reported to App Center, written to the local log and shown to the
                // user.
                Crashes.TrackError(ex, props);
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in SurveyInstanceQuestionVM method CaptureImage.",
                    Ex = ex
                });
                NotificationService.DialogService.PresentOKAlert("Take Picture", "A problem was encountered while taking the picture.", "Ok");
            }
            finally
            {
                // The loading dialog is hidden here on every path, including the error and
                // no-permission exits.
                NotificationService.DialogService.HideLoading();
            }
        }

        public async void FindImage()
        {
            try
            {
                // Unlike CaptureImage, picking from the album requires update rights.
                if (CanUpdate)
                {
                    var hasPermissions = await CheckCameraAndAlbumPermissions();

                    if (!hasPermissions)
                    {
                        NotificationService.DialogService.PresentOKAlert("Camera Permissions", "Unable to access the device camera and photo storage.", "Ok");
                        return;
                    }

                    var file = await MediaPicker.PickPhotoAsync();
                    if (file != null)
                    {
                        NotificationService.DialogService.ShowLoading("Saving Image");
                        await Task.Run(() =>
                        {
                            // Passes false, so a picked photo isn't copied back to the device and
                            // keeps its own path.
                            SaveImageAndCreateThumbnail(file, false);
                            SaveAnswerForQuestionInListView();
                            NotifyPropertyChanged(nameof(ImageValues));
                            NotifyPropertyChanged(nameof(HasImagesToDisplay));
                            NotifyPropertyChanged(nameof(ImageCount));
                            NotifyPropertyChanged(nameof(HasValue));
                            NotifyPropertyChanged(nameof(IsSkippable));
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                var props = new Dictionary<string, string> {
                    { "Analytics Message", "Exception in SurveyInstanceQuestionVM method CaptureImage." }};
                Crashes.TrackError(ex, props);
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in SurveyInstanceQuestionVM method CaptureImage.",
                    Ex = ex
                });
                NotificationService.DialogService.PresentOKAlert("Find Picture", "A problem was encountered with the photo album.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        public ImageSource FileIcon
        {
            get
            {
                // Loads the icon file on first access and reuses that ImageSource afterwards.
                return _fileIcon ?? (_fileIcon = ImageSource.FromFile("icons8-microsoft-powerpoint-100.png"));
            }
        }

        public async void FindDocument()
        {
            try
            {
                // Storage permission is asked for before the CanUpdate check, so even a read-only
                // survey triggers the prompt.
                if (!await CheckForStoragePermissions())
                {
                    NotificationService.DialogService.PresentOKAlert("Invalid Permission", "User declined permission for this action", "Ok");
                    return;
                }

                // The platform service is asked to create its no-media marker before the picker
                // opens.
                DependencyService.Get<IImageUtilities>().CreateNoMediaFile();

                if (CanUpdate)
                {
                    // A null result means no file was chosen, and nothing is saved.
                    var fileData = await CrossFilePicker.Current.PickFile();
                    if (fileData != null)
                    {
                        NotificationService.DialogService.ShowLoading("Saving Document");
                        await Task.Run(() =>
                        {
                            SaveDocument(fileData);
                            NotifyPropertyChanged(nameof(DocumentValues));
                            NotifyPropertyChanged(nameof(HasDocumentsToDisplay));
                            NotifyPropertyChanged(nameof(DocumentCount));
                            NotifyPropertyChanged(nameof(HasValue));
                            NotifyPropertyChanged(nameof(IsSkippable));
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                var props = new Dictionary<string, string> {
                    { "Analytics Message", "Exception in SurveyInstanceQuestionVM method CaptureImage." }};
                Crashes.TrackError(ex, props);
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in SurveyInstanceQuestionVM method CaptureImage.",
                    Ex = ex
                });
                NotificationService.DialogService.PresentOKAlert("Find Picture", "A problem was encountered with the photo album.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        private void SaveDocument(global::Plugin.FilePicker.Abstractions.FileData fileData)
        {
            // A local survey instance is created first so the saved file can be tied to a local
            // instance id.
            if (SurveyStore.staticInstance.LocalSurveyInstanceId == 0)
            {
                SurveyStore.staticInstance.CreateLocalSurveyInstance();
            }

            // In preview mode no file is stored and the id is fixed at 1; otherwise the bytes are
            // saved with the file name, and the returned id links the file to this answer.
            var id = SurveyStore.staticInstance.IsPreview ? 1 : UoW.Images.SaveImageFromStream(AnswerContentDto.SurveyInstanceId,
                SurveyStore.staticInstance.LocalSurveyInstanceId,
                QuestionDto.QuestionId,
                AnswerContentDto.SubSurveyMasterQuestionId, 0, new MemoryStream(fileData.DataArray), false, true, fileData.FileName);

            // The stored record is read back to get the file path shown in the list.
            var image = SqlUoW.Images.GetById<TelviVo.SQLiteAccess.Tables.Image>(id);

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                DocumentValues.Add(new DocumentSourceListItem()
                {
                    FilePath = image.Path,
                    DocumentId = id
                });
            });

            // A single placeholder holding 0 is reused; anything else gets a new entry. [0]
            // becomes [id], [5] becomes [5, id], and an empty list becomes [id].
            if (AnswerContentDto.AnswerContentDocuments.Count == 1 && AnswerContentDto.AnswerContentDocuments[0].Value == 0)
            {
                AnswerContentDto.AnswerContentDocuments[0].Value = id;
            }
            else
            {
                AnswerContentDto.AnswerContentDocuments.Add(new AnswerContentDocumentDTO { Value = id });
            }

            GC.Collect();
            // The picker's file data is disposed only after the bytes have been stored.
            fileData.Dispose();
        }

        private void SaveImageAndCreateThumbnail(FileResult file, bool isCapturePhoto = false)
        {
            // Ensures a local instance id exists before the image is recorded against it.
            if (SurveyStore.staticInstance.LocalSurveyInstanceId == 0)
            {
                SurveyStore.staticInstance.CreateLocalSurveyInstance();
            }

            var filePath = file.FullPath;

            // Save Captured Image to storage (internal and external)
            if (isCapturePhoto)
            {
                if (Xamarin.Forms.Device.RuntimePlatform == OperatingSystem.iOS)
                {
                    // On iOS a captured photo's path comes from the platform image service, and
                    // this call blocks on the async result.
                    filePath = DependencyService.Get<IImageUtilities>().GetFilePathAsync(file).Result;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Captured photos are also written to the device's picture storage, on the
                    // main thread.
                    DependencyService.Get<IImageUtilities>().SavePictureToDisk(file.OpenReadAsync().Result, false);
                });
            }


            // Records the file path rather than copying bytes; preview mode again uses id 1.
            var id = SurveyStore.staticInstance.IsPreview ? 1 : UoW.Images.AddLocalImage(AnswerContentDto.SurveyInstanceId,
                SurveyStore.staticInstance.LocalSurveyInstanceId,
                QuestionDto.QuestionId,
                AnswerContentDto.SubSurveyMasterQuestionId, 0, filePath);

            float space = Device.Idiom == TargetIdiom.Tablet ? 4.5f : 2.5f;
            // The thumbnail height is the screen height divided by 4.5 on tablets or 2.5
            // otherwise: a 900-unit phone screen gives 360.
            int cellHeight = (int)((App.ScreenHeight / space));

            // Each read calls OpenReadAsync again, so every consumer gets its own stream.
            var imageSize = DependencyService.Get<IImageUtilities>().GetImageSize(file.OpenReadAsync().Result);

            byte[] thumbNailArray = null;
            if ((null != imageSize) && imageSize.Height != 0)
            {
                try
                {
                    // Width keeps the aspect ratio: a 3000-wide, 4000-high image at height 360
                    // gives 360 / 4000 × 3000 = 270.
                    thumbNailArray = DependencyService.Get<IImageUtilities>().DoResizeImage(file.OpenReadAsync().Result, cellHeight,
                        (int)Math.Truncate((decimal)cellHeight / imageSize.Height * imageSize.Width));
                }
                catch (Exception ex)
                {
                    // A failed resize is logged, and the item is still added with a null
                    // thumbnail.
                    var props = new Dictionary<string, string> {{"Analytics Message", "Exception in SaveImageAndCreateThumbnail."}};
                    Crashes.TrackError(ex, props);
                    UoW.Logs.LogMessage(new LogDTO()
                    {
                        Ex = ex,
                        Message = "Exception in SaveImageAndCreateThumbnail."
                    });
                }

            }


            // List changes are posted to the main thread because this method runs inside Task.Run.
            Device.BeginInvokeOnMainThread(() =>
            {
                ImageValues.Add(new ImageSourceListItem()
                {
                    ImageRotation = DependencyService.Get<IImageUtilities>().GetImageRotation(filePath),
                    ThumbnailImage = thumbNailArray,
                    DocumentId = id
                });
            });


            // Same placeholder rule as SaveDocument: a lone 0 entry is filled, otherwise a new
            // entry is appended.
            if (AnswerContentDto.AnswerContentDocuments.Count == 1 && AnswerContentDto.AnswerContentDocuments[0].Value == 0)
            {
                AnswerContentDto.AnswerContentDocuments[0].Value = id;
            }
            else
            {
                AnswerContentDto.AnswerContentDocuments.Add(new AnswerContentDocumentDTO { Value = id });
            }

            GC.Collect();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every answer change calls this only after writing the DTO, so listeners read the updated
        /// values.
        /// </summary>
        private void SaveAnswerForQuestionInListView()
        {
            // Send this so that edited answers will be saved/updated in the list view
            MessagingCenter.Send(this, "SurveyUpdated");

            // Subset Question Additions, when saving the subset question in survey instance question vm, 
            // we will want to tell the question answer page to save the answer content for question
            // This is so that when the Next button is clicked from the survey instance question vm
            // you can still progress to the next set of questions without reselecting your answer.
            if (SurveyStore.staticInstance != null && SurveyStore.staticInstance.SurveyDto.MobileDisplayModeTypeId == (int)MobileDisplayModeType.ListVerticalAnswers)
            {
                MessagingCenter.Send(this, "SurveyInstanceQuestionVM:SaveAnswerContentForQuestion");
            }
        }

        private void ShowAdditionalQuestions()
        {
            // Only broadcasts the request; the receiver decides which additional questions to
            // show.
            MessagingCenter.Send(this, "SurveyInstanceQuestionVM:ShowAdditionalQuestions");
        }

        private async void NewSignature()
        {
            // Storage permission is checked before the type and update checks, so the prompt can
            // appear even when the method then does nothing.
            if (!await CheckForStoragePermissions())
            {
                NotificationService.DialogService.PresentOKAlert("Invalid Permission", "User declined permission for this action", "Ok");
                return;
            }

            if (QuestionType != QuestionType.Signature || !CanUpdate)
            {
                return;
            }

            var confirmNewSignature = await NotificationService.DialogService.PresentOKCancelAlert("Confirm New Signature", "This action will remove the existing signature, would you like to continue and create a new signature?", "No", "Yes");
            // A true result from the dialog is treated as confirmation.
            if (confirmNewSignature)
            {
                // Replaces all document entries with one empty placeholder, so HasValue turns
                // false before the new signature is taken.
                AnswerContentDto.AnswerContentDocuments = new List<AnswerContentDocumentDTO>();
                AnswerContentDto.AnswerContentDocuments.Add(new AnswerContentDocumentDTO());
                NotifyPropertyChanged(nameof(HasValue));
                NotifyPropertyChanged(nameof(IsSkippable));
                deletePrevSignature = true;
                // Called without awaiting; GetSignatureFromModal clears deletePrevSignature when
                // it finishes.
                GetSignatureFromModal();
            }
        }

        private async void GetSignatureFromModal()
        {
            if (CanUpdate)
            {
                try
                {
                    var stream = await ModalService.GetSignatureFromModal("Create Signature");

                    // A null stream means the modal was closed without a signature. After
                    // NewSignature, the document list then stays as the empty placeholder set
                    // there.
                    if (stream != null)
                    {
                        if (SurveyStore.staticInstance.LocalSurveyInstanceId == 0)
                        {
                            SurveyStore.staticInstance.CreateLocalSurveyInstance();
                        }

                        // The store saves the image with this question and the delete flag, and
                        // only afterwards is the answer broadcast.
                        SurveyStore.staticInstance.SaveSignatureImage(this, stream, deletePrevSignature);
                        SaveAnswerForQuestionInListView();
                        NotifyPropertyChanged(nameof(HasValue));
                        NotifyPropertyChanged(nameof(IsSkippable));

                        stream.Flush();
                        stream.Dispose();
                    }
                }
                finally
                {
                    deletePrevSignature = false;
                }
            }
        }

        private async void ApplyPreviousAnswer()
        {
            // Nothing happens when both answers are already equal for this question type.
            if (SurveyService.AnswersAreEqual(AnswerContentDto, PreviousAnswerContentDto, QuestionType))
            {
                return;
            }

            // Confirmation is asked only when an answer exists; an empty question takes the
            // previous answer at once.
            if (HasValue)
            {
                var confirmCopyAnswer = await NotificationService.DialogService.PresentOKCancelAlert("Confirm Apply Previous Answer", "This action will replace your current answer with the previous answer, continue?", "No", "Yes");
                if (!confirmCopyAnswer)
                {
                    return;
                }
            }

            // The copying itself is done by SurveyService, which writes into this view model.
            SurveyService.ApplyPreviousAnswerToQuestion(PreviousAnswerContentDto, this);
            NotifyPropertyChanged(nameof(IsSkippable));
        }

        private async void ShowPreviousAnswerDetails()
        {
            const string title = "Previous Answer Details";
            // The message shows the question text and the formatted previous answer, each under a
            // bullet heading.
            var message = "• Question: \n" + QuestionDto.Description + "\n\n• Answer: \n" + PreviousAnswerDisplayValue;
            if (SurveyStore.staticInstance.ShowPreviousAnswers && SurveyStore.staticInstance.SurveyDto.PopulatePreviousAnswers == (int)PopulatePreviousAnswersType.Allow)
            {
                var cancel = await NotificationService.DialogService.PresentOKCancelAlert(title, message, "Cancel", "Apply");
                // A true result leads to ApplyPreviousAnswer, which may ask again when a current
                // answer exists.
                if (cancel)
                {
                    ApplyPreviousAnswer();
                }
            }
            else
            {
                // When applying isn't allowed, the details are only shown, with a single OK
                // button.
                NotificationService.DialogService.PresentOKAlert(title, message, "Ok");
            }
        }

        #endregion

        #region User/Group Props

        public ICommand ShowUserGroupModalCommand
        {
            get { return new Command(ShowUserGroupModal); }
        }

        public bool UserGroupsSelected
        {
            get
            {
                // True only when at least one stored id is above zero; a null or empty list gives
                // false.
                if (AnswerContentDto?.AnswerContentUserGroups?.Count > 0)
                {
                    return AnswerContentDto.AnswerContentUserGroups.Any(x => x.Value > 0);
                }

                return false;
            }
        }

        public string UserGroupText
        {
            get
            {
                return GetUserGroupDisplayLabel();
            }
        }

        private async void ShowUserGroupModal()
        {
            // A second tap while the modal is open returns at once; the flag is cleared in
            // finally.
            if (_userGroupModalIsOpen)
            {
                return;
            }

            try
            {
                _userGroupModalIsOpen = true;
                if (AllUserGroups == null)
                {
                    // The user and group list is loaded from SQLite only once: active, not
                    // deleted, sorted by Name.
                    AllUserGroups = SqlUoW.Users
                    .GetUsersByCompanyId()
                    .Where(x => x.IsActive && !x.IsDeleted)
                    .OrderBy(x => x.Name)
                    .ToList();
                }

                // The modal gets the display and value member names and the currently selected
                // ids, so existing choices appear pre-selected.
                var selectedUsers = await ModalService.GetSelectedUserGroupsFromModal(AllUserGroups, "Name", "UserGroupId", AnswerContentDto.AnswerContentUserGroups.Select(x => x.Value).ToList(), true, true);

                // A null result keeps the current selection; any other result replaces the whole
                // list.
                if (selectedUsers != null)
                {
                    AnswerContentDto.AnswerContentUserGroups =
                        selectedUsers.Select(x => new AnswerContentUserGroupDTO() {AnswerContentId = AnswerContentDto.AnswerContentId, Value = x.UserGroupId}).ToList();
                }

                // Notifications and the save run even when the modal was cancelled.
                NotifyPropertyChanged(nameof(IsSkippable));
                NotifyPropertyChanged(nameof(UserGroupText));
                NotifyPropertyChanged(nameof(UserGroupsSelected));
                SaveAnswerForQuestionInListView();
            }
            catch (Exception ex)
            {
                var props = new Dictionary<string, string> {
                    { "Analytics Message", "Exception in SurveyInstanceQuestionVM:ShowUserGroupModal method." }};
                Crashes.TrackError(ex, props);
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Ex = ex,
                    Message = "Exception in SurveyInstanceQuestionVM:ShowUserGroupModal method."
                });
                NotificationService.DialogService.PresentOKAlert("Error", "An error occurred while opening the user group list, please try again.", "Ok");
            }
            finally
            {
                _userGroupModalIsOpen = false;
            }
        }


        public string GetUserGroupDisplayLabel()
        {
            // Ids without a matching user or group map to an empty name. Ids 3 and 8 naming "Crew
            // A" and "Ops" give "Crew A; Ops".
            List<string> usersGroups = AnswerContentDto?.AnswerContentUserGroups?
                .Where(x => x.Value > 0)
                .Select(x => AllUserGroups?.FirstOrDefault(u => u.UserGroupId == x.Value)?.Name ?? "")
                .ToList();

            if (usersGroups == null || usersGroups.Count == 0)
            {
                // An empty or missing selection shows the instruction text instead of names.
                return "No Users/Groups selected. Tap the \"+\" button to select Users and Groups.";
            }

            return string.Join("; ", usersGroups);
        }

        /// <summary>
        /// Only re-raises notifications; the stored selection is not cleared here.
        /// </summary>
        public void ResetUserGroupValues()
        {
            NotifyPropertyChanged(nameof(UserGroupText));
            NotifyPropertyChanged(nameof(UserGroupsSelected));
        }

        #endregion

        private async void CreateWorkOrder()
        {
            try
            {
                if (!_modalIsOpen)
                {
                    _modalIsOpen = true;

                    // The module content is read from SQLite by the instance's ModuleContentId and
                    // deserialized from JSON, then its hydrated module is loaded for the modal.
                    var moduleContent = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(SqlUoW.ModuleContents.GetByModuleContentId(SurveyStore.staticInstance.SurveyInstanceHydrateDto.ModuleContentId).Data);
                    var module = SqlUoW.Modules.GetHydratedModule(moduleContent.ModuleId);
                    string workOrderNumberString;
                    // The SI7 flag set in the constructor picks which modal supplies the number.
                    if(SI7workorderExists)
                        workOrderNumberString = await ModalService.GetSI7WorkOrderNumberFromModal(module, moduleContent);
                    else 
                        workOrderNumberString = await ModalService.GetWorkOrderNumberFromModal(module, moduleContent);

                    // A blank or null result, such as a cancelled modal, leaves the answer
                    // unchanged.
                    if (!string.IsNullOrWhiteSpace(workOrderNumberString))
                    {
                        // if this is an early section3 site the answercontentvarchar will be null and we need to create a place to put it first.
                        if (AnswerContentDto.AnswerContentVarchars.Count == 0 || !string.IsNullOrWhiteSpace(AnswerContentDto.AnswerContentVarchars.LastOrDefault()?.Value))
                        {
                            AnswerContentDto.AnswerContentVarchars.Add(new AnswerContentVarcharDTO());
                        }
                        // The number goes into the last slot, which is empty at this point.
                        // ["WO1"] plus "WO2" gives "WO1, WO2", and [""] plus "WO1" gives "WO1".
                        AnswerContentDto.AnswerContentVarchars.LastOrDefault().Value = workOrderNumberString;
                        WorkOrderNumberText = string.Join(", ", AnswerContentDto.AnswerContentVarchars.Select(x => x.Value));
                        IsWorkOrderComplete = !string.IsNullOrWhiteSpace(WorkOrderNumberText);
                    }
                }
            }
            catch (Exception ex)
            {
                var props = new Dictionary<string, string> {
                    { "Analytics Message", "Exception in Create Workorder." }};
                Crashes.TrackError(ex, props);
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Exception in Create Workorder.",
                    Ex = ex
                });
                NotificationService.DialogService.PresentOKAlert("Survey Navigation", "A problem Creating work order, please try again.", "Ok");
            }
            finally
            {
                // Cleared on every path, so a failed or cancelled attempt doesn't block the next
                // tap.
                _modalIsOpen = false;
            }
        }
    }
}
