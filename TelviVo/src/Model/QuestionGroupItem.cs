/*
 * Holds one question group in a nested survey hierarchy, with its questions and score totals.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TelviVo.DataAccess.Enums;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel;
using TelviVo.ViewModel.Interfaces;

namespace TelviVo.Model
{
    public class QuestionGroupItem : ViewModelBase
    {
        private int _sumActualScore;
        private int _sumMaxScore;
        private string _scoreDisplayText;

        public int? ParentQuestionGroupId { get; set; }

        public int DisplayOrder { get; set; }

        public QuestionGroupNestingLevel NestingLevel { get; set; }

        public int QuestionGroupId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Sums every question's actual score, while MaxScore counts maxima only where HasValue is
        /// set. For example, actual 3 and 0 with maxima 5 and 5, where only the first has a value,
        /// give 3 and 5.
        /// </summary>
        public int ActualScore
        {
            get { return Questions.Select(x => x.QuestionActualScore).Sum(); }
        }

        public int MaxScore
        {
            get { return Questions.Where(x => x.HasValue).Select(x => x.QuestionMaxScore).Sum(); }
        }

        /// <summary>
        /// The Sum properties include child groups. They are filled by the root item's
        /// UpdateScoresForGroups, not computed here.
        /// </summary>
        public int SumActualScore
        {
            get => _sumActualScore;
            set { _sumActualScore = value; NotifyPropertyChanged(nameof(SumActualScore)); }
        }

        public int SumMaxScore
        {
            get => _sumMaxScore;
            set { _sumMaxScore = value; NotifyPropertyChanged(nameof(SumMaxScore)); }
        }

        public string ScoreDisplayText
        {
            get => _scoreDisplayText;
            set { _scoreDisplayText = value; NotifyPropertyChanged(nameof(ScoreDisplayText)); }
        }

        public ObservableCollection<ISurveyQuestionVM<object>> Questions { get; set; }
    }
}
