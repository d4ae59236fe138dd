/*
 * Top-level survey group that rolls question scores up through its nested child groups and shows
 * the total as display text. Child groups sit in one flat collection linked by
 * ParentQuestionGroupId, and UpdateScoresForGroups totals them level by level.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TelviVo.DataAccess.Enums;
using TelviVo.DataModel.Enum;
using TelviVo.Services;
using TelviVo.ViewModel;
using TelviVo.ViewModel.Interfaces;

namespace TelviVo.Model
{
    public class RootQuestionGroupItem : ViewModelBase
    {
        private GroupCompletionType _completionType;

        public int QuestionGroupId { get; set; }

        public string Name { get; set; }

        public int GroupActualScore
        {
            // Taken from the first Level0 child's rolled-up sums, or 0 when there is none. These
            // values are current only after UpdateScoresForGroups has run.
            get { return ChildGroups.FirstOrDefault(x => x.NestingLevel == QuestionGroupNestingLevel.Level0)?.SumActualScore ?? 0; }
        }

        public int GroupMaxScore
        {
            get { return ChildGroups.FirstOrDefault(x => x.NestingLevel == QuestionGroupNestingLevel.Level0)?.SumMaxScore ?? 0; }
        }

        public string GroupScoreDisplayText
        {
            get { return SurveyService.GetScoreDisplayText(GroupActualScore, GroupMaxScore, "Score: "); }
        }

        public GroupCompletionType CompletionType
        {
            get => _completionType;
            set { _completionType = value; NotifyPropertyChanged(nameof(CompletionType)); }
        }

        public ObservableCollection<QuestionGroupItem> ChildGroups { get; set; }

        public ObservableCollection<ISurveyQuestionVM<object>> AllQuestions { get; set; }

        /// <summary>
        /// Levels run deepest first, Level2 then Level1 then Level0, because each parent adds its
        /// children's finished sums. For example, a Level2 group at 3 of 5 under a Level1 group
        /// whose own questions score 2 of 4 gives the Level1 group 5 of 9.
        /// </summary>
        public void UpdateScoresForGroups()
        {
            foreach (var group in ChildGroups.Where(x => x.NestingLevel == QuestionGroupNestingLevel.Level2))
            {
                group.SumActualScore = group.ActualScore;
                group.SumMaxScore = group.MaxScore;
                group.ScoreDisplayText = SurveyService.GetScoreDisplayText(group.SumActualScore, group.SumMaxScore, "Group Score: ");
            }

            foreach (var group in ChildGroups.Where(x => x.NestingLevel == QuestionGroupNestingLevel.Level1))
            {
                // Only direct children, matched by ParentQuestionGroupId, are added here. Deeper
                // descendants arrive through those children's sums.
                group.SumActualScore = group.ActualScore + ChildGroups.Where(x => x.ParentQuestionGroupId.HasValue && x.ParentQuestionGroupId.Value == group.QuestionGroupId).Select(x => x.SumActualScore).Sum();
                group.SumMaxScore = group.MaxScore + ChildGroups.Where(x => x.ParentQuestionGroupId.HasValue && x.ParentQuestionGroupId.Value == group.QuestionGroupId).Select(x => x.SumMaxScore).Sum();
                group.ScoreDisplayText = SurveyService.GetScoreDisplayText(group.SumActualScore, group.SumMaxScore, "Group Score: ");
            }

            foreach (var group in ChildGroups.Where(x => x.NestingLevel == QuestionGroupNestingLevel.Level0))
            {
                group.SumActualScore = group.ActualScore + ChildGroups.Where(x => x.ParentQuestionGroupId.HasValue && x.ParentQuestionGroupId.Value == group.QuestionGroupId).Select(x => x.SumActualScore).Sum();
                group.SumMaxScore = group.MaxScore + ChildGroups.Where(x => x.ParentQuestionGroupId.HasValue && x.ParentQuestionGroupId.Value == group.QuestionGroupId).Select(x => x.SumMaxScore).Sum();
                group.ScoreDisplayText = SurveyService.GetScoreDisplayText(group.SumActualScore, group.SumMaxScore, "Group Score: ");
            }

            // Only the root's text is raised. GroupActualScore and GroupMaxScore raise no
            // notification of their own.
            NotifyPropertyChanged(nameof(GroupScoreDisplayText));
        }
    }
}
