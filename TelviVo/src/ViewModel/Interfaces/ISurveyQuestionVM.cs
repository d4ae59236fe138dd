using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.ViewModel.Interfaces
{
    /// <summary>
    /// A survey question view model as the stores and pages see it, whatever its answer type.
    /// </summary>
    public interface ISurveyQuestionVM<out T> : IViewModelBase
    {
        AnswerContentDTO AnswerContentDto { get; set; }
        QuestionDTO QuestionDto { get; set; }
        QuestionType QuestionType { get; }
        bool IsVisible { get; set; }
        bool IsRequired { get; set; }
        bool IsValid { get; set; }
        bool HasValue { get; }
        bool DisplaySeparatorLine { get; set; }
        bool WaitingForGeoLocation { get; set; }
        int QuestionActualScore { get; }
        int QuestionMaxScore { get; }
    }
}
