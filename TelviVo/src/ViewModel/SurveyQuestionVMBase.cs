using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using SQLiteAccess = TelviVo.SQLiteAccess;
using Microsoft.AppCenter.Analytics;
using TelviVo.ViewModel.Interfaces;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Base for every survey question view model. Subclasses supply display, scoring and validation
    /// state through the abstract members. The constructor loads the answer list and the user list
    /// once per question.
    /// </summary>
    public abstract class SurveyQuestionVMBase<T> : ViewModelBase, ISurveyQuestionVM<T>
    {
        private AnswerContentDTO _answerContentDto;
        private AnswerContentDTO _previousAnswerContentDto;
        private QuestionDTO _questionDto;

        //Value List
        private ValueListDTO _valueList;
        private ObservableCollection<ValueListValueVM> _displayListValues;
        //End Value List

        #region abstract properites

        public abstract System.Windows.Input.ICommand ApplyPreviousAnswerCommand { get; }
        public abstract bool DisplayApplyPreviousAnswerButton { get; }
        //scoring
        public abstract int QuestionActualScore { get; }
        public abstract int QuestionMaxScore { get; }
        public abstract bool HasScore { get; }
        //Help Text
        public abstract bool HasHelpText { get; }
        public abstract bool HasLinkHelpText { get; }
        public abstract bool HelpTextIsVisible { get; set; }
        public abstract bool IsLinkQuestion { get; set; }
        public abstract bool IsSkippable { get; }
        public abstract bool HasValue { get; }
        public abstract bool DisplayPreviousAnswer { get; }
        public abstract bool IsValid { get; set; }
        public abstract bool IsVisible { get; set; }
        public abstract bool IsRequired { get; set; }
        public abstract bool HasAdditionalQuestions { get; }
        public abstract bool AdditionalQuestionsShown { get; set; }
        public abstract bool AdditionalQuestionsRequired { get; set; }
        public abstract bool IsDefaultAnswer { get; set; }
        public abstract bool DisplaySeparatorLine { get;  set; }
        public bool WaitingForGeoLocation { get; set; }
        public abstract List<string> ErrorStrings { get; set; }

        #endregion
        #region properties

        /// <summary>
        /// Convenient read-only properties that provide strong typing for the
        /// underlying question type values from the server often used for 
        /// control visibility bindings.
        /// </summary>
        public QuestionType QuestionType { get { return (QuestionType)QuestionDto.QuestionTypeId; } }

        /// <summary>
        /// Returns question type as enum.
        /// </summary>
        public QuestionDisplayType QuestionDisplayType { get { return (QuestionDisplayType)QuestionDto.QuestionDisplayTypeId; } }

        /// <summary>
        /// Holds persisted answer values of the sub-class. Previously persisted answers
        /// as retreived from SQLite before every open of the scope as well as things like
        /// Views showing things like first/last answers from internal database. 
        /// </summary>
        public AnswerContentDTO AnswerContentDto
        {
            get { return _answerContentDto; }
            set
            {
                _answerContentDto = value;
                NotifyPropertyChanged("AnswerContentDto");
            }
        }

        public AnswerContentDTO PreviousAnswerContentDto
        {
            get { return _previousAnswerContentDto; }
            set { _previousAnswerContentDto = value; NotifyPropertyChanged("PreviousAnswerContentDto"); }
        }

        public QuestionDTO QuestionDto
        {
            get { return _questionDto; }
            set { _questionDto = value; NotifyPropertyChanged("QuestionDto"); }
        }

        //Value List
        public ValueListDTO ValueList
        {
            get { return _valueList; }
            set { _valueList = value; NotifyPropertyChanged("ValueList"); }
        }

        public List<SQLiteAccess.Tables.User> AllUserGroups { get; set; }

        public ObservableCollection<ValueListValueVM> DisplayListValues
        {
            get { return _displayListValues; }
            set { _displayListValues = value; NotifyPropertyChanged("DisplayListValues"); }
        }
        //End Value List

        #endregion

        /// <summary>
        /// Constructor for the base View model. Convenient for doing heavy lifting that is common
        /// for all child view models. For example, setting the answer content in this way ensures
        /// that any answers previously persisted to the internal database are correctly set in each
        /// view model subclass for Open scopes that have these answers.
        /// </summary>
        /// <param name="answerContentDto"></param>
        /// <param name="questionDto"></param>
        /// <param name="previousAnswerContentDto"></param>
        protected SurveyQuestionVMBase(AnswerContentDTO answerContentDto, QuestionDTO questionDto, AnswerContentDTO previousAnswerContentDto = null)
        {
            //Strongly type our answer and question content, these will not change after object construction.
            this._answerContentDto = answerContentDto;

            if (previousAnswerContentDto != null)
            {
                this._previousAnswerContentDto = previousAnswerContentDto;
            }

            // Fields are set directly rather than through the properties, so no change
            // notification is raised during construction.
            this._questionDto = questionDto;

            //Value List
            if (questionDto.ValueListId.HasValue && questionDto.ValueListId > 0)
            {
                // Runs only for a positive ValueListId. A null or zero id leaves ValueList and
                // DisplayListValues null, so bindings on them must tolerate null.
                _valueList = UoW.ValueLists.GetValueListById(questionDto.ValueListId.Value);
                // The sorted list replaces the DTO's own list, so both ValueList and the display
                // list follow the OrderBy sequence.
                _valueList.ValueListValues = _valueList.ValueListValues.OrderBy(vlv => vlv.OrderBy).ToList();
                _displayListValues = new ObservableCollection<ValueListValueVM>();

                foreach (ValueListValueDTO vlv in _valueList.ValueListValues)
                {
                    // A list value counts as selected when any answer value carries its id.
                    // Duplicate answer values still yield one entry per list value.
                    // answerContentDto and its AnswerContentValues must be non-null here.
                    IList<AnswerContentValueDTO> selectedAnswerValues = answerContentDto.AnswerContentValues.Where(x => x.Value == vlv.ValueListValueId).ToList();

                    if (selectedAnswerValues.FirstOrDefault() != null)
                    {
                        _displayListValues.Add(new ValueListValueVM(vlv, true));
                    }
                    else
                    {
                        _displayListValues.Add(new ValueListValueVM(vlv, false));
                    }
                }
            }
            //End Value List

            if (this.QuestionType == QuestionType.UserGroup)
            {
                // Filled only for UserPicker questions; other types leave AllUserGroups null. Only
                // active, non-deleted users are kept, sorted by name.
                AllUserGroups = SqlUoW.Users.GetUsersByCompanyId().Where(x => x.IsActive && !x.IsDeleted).OrderBy(x => x.Name).ToList();
            }
        }
    }
}
