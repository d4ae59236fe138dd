/*
 * Shows a map of the survey's question groups and closes with whichever question the user taps.
 * Only the child groups of each root group are listed, in DisplayOrder, and each lists its visible
 * questions. Every question item carries a command that calls QuestionSelected, which completes
 * the modal's task. A help panel can be toggled open or closed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TelviVo.DataAccess.Enums;
using TelviVo.DataModel.Enum;
using TelviVo.Model;
using TelviVo.ViewModel.Interfaces;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class SurveyMapVM : ModalViewModelBase<SurveyMapQuestionListItem>
    {
        private List<RootQuestionGroupItem> _questionGroups;
        private ObservableCollection<SurveyMapQuestionGroupListItem> _surveyMapQuestionGroups;
        public ObservableCollection<SurveyMapQuestionGroupListItem> SurveyMapQuestionGroups 
        {
            get => _surveyMapQuestionGroups;
            set
            {
                _surveyMapQuestionGroups = value;
                NotifyPropertyChanged(nameof(SurveyMapQuestionGroups));
            }
        }
        
        public AnimatedPanelVMBase HelpPanel { get; set; }
        
        /// <summary>
        /// A new Command instance is created on each read of the property.
        /// </summary>
        public ICommand DisplayHelpCommand { get { return new Command(DisplayHelpPanel); } }
        
        public SurveyMapVM(List<RootQuestionGroupItem> questionGroups, string pageTitle = "") : base()
        {
            _questionGroups = questionGroups;
            ModalTitle = pageTitle;
            CancelModalButtonText = "Close";
            HelpPanel = new AnimatedPanelVMBase()
            {
                AnimationDuration = 500,
                CanExpandPanel = true
            };
            
            CreateListItems();
        }
        
        private void CreateListItems()
        {
            // Root groups keep the order they were given, and their children are sorted by
            // DisplayOrder within each root. Roots A (children 2, 1) and B (child 1) give A1, A2,
            // B1; the root groups themselves are not listed.
            SurveyMapQuestionGroups = new ObservableCollection<SurveyMapQuestionGroupListItem>(_questionGroups.SelectMany(x => x.ChildGroups.OrderBy(g => g.DisplayOrder).Select(g => CreateSurveyMapQuestionGroupListItem(g))));
        }
        
        private SurveyMapQuestionGroupListItem CreateSurveyMapQuestionGroupListItem(QuestionGroupItem questionGroup)
        {
            var questionGroupListItem = new SurveyMapQuestionGroupListItem()
            {
                QuestionGroupName = questionGroup.Title,
                QuestionGroupId = questionGroup.QuestionGroupId,
                NestingLevel = questionGroup.NestingLevel,
                Questions = questionGroup.Questions?.Where(q => q.IsVisible).Select(q => CreateSurveyMapListItemForQuestion(q)).ToList()
            };

            // Only the last visible question is flagged. A group with no questions, or with null
            // Questions, flags nothing.
            var lastQuestion = questionGroupListItem.Questions?.LastOrDefault();
            if (lastQuestion != null)
            {
                lastQuestion.IsLastQuestionInGroup = true;
            }

            return questionGroupListItem;
        }
        
        private SurveyMapQuestionListItem CreateSurveyMapListItemForQuestion(ISurveyQuestionVM<object> questionVM)
        {
            return new SurveyMapQuestionListItem()
            {
                QuestionName = questionVM.QuestionDto.Name,
                QuestionId = questionVM.QuestionDto.QuestionId,
                QuestionDescription = questionVM.QuestionDto.Description,
                QuestionGroupId = questionVM.QuestionDto.QuestionGroupId.Value,
                QuestionIsRequired = questionVM.IsRequired,
                QuestionTappedCommand = new Command<SurveyMapQuestionListItem>(QuestionSelected),
                QuestionIsComplete = questionVM.HasValue || questionVM.QuestionType == QuestionType.Image360,
            };
        }

        /// <summary>
        /// Static, so one lock is shared by every SurveyMapVM instance.
        /// </summary>
        private static object _questionSelectedLocker = new object();
        private void QuestionSelected(SurveyMapQuestionListItem question)
        {
            //Ensure only one event is able to run. This has been an issue when tapping quickly
            lock(_questionSelectedLocker)
            {
                if (question != null)
                {
                    // The first tap completes the task and clears the source, so any later tap
                    // finds null and does nothing.
                    if (_taskCompletionSource != null)
                    {
                        ModalClosedCleanly = true;
                       
                        _taskCompletionSource.SetResult(question);  
                        _taskCompletionSource = null; 
                    }
                }
            }
        }
        
        private void DisplayHelpPanel()
        {
            // An expanded panel gets a height of 0 and a collapsed one gets 110; the height is set
            // before ExpandPanel is called.
            HelpPanel.PanelHeight = HelpPanel.PanelIsExpanded ? 0 : 110;
            HelpPanel.ExpandPanel();
        }
    }
    
    public class SurveyMapQuestionGroupListItem
    {
        public string QuestionGroupName { get; set; }
        public int QuestionGroupId { get; set; }
        public QuestionGroupNestingLevel NestingLevel { get; set; }
        public GroupCompletionType QuestionGroupStatus { get; set; }
        public int QuestionCount => Questions?.Count ?? 0;
        /// <summary>
        /// This is false when Questions is null, because null &gt; 0 evaluates to false.
        /// </summary>
        public bool HasQuestions => Questions?.Count > 0;
        public List<SurveyMapQuestionListItem> Questions { get; set; }
    }
    
    public class SurveyMapQuestionListItem
    {
        public int QuestionId { get; set; }
        public int QuestionGroupId { get; set; }
        public string QuestionName { get; set; }
        public bool QuestionIsRequired { get; set; }
        public bool QuestionIsComplete { get; set; }
        public bool IsLastQuestionInGroup { get; set; }
        public string QuestionDescription { get; set; }
        public ICommand QuestionTappedCommand { get; set; }
    }
}
