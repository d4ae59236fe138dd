/*
 * Page view model for a question group that adds nothing to QuestionAnswerVMBase. The constructor
 * forwards the store, group id and update flag, and the navigation selection override has an empty
 * body.
 */
using Xamarin.Forms;
using TelviVo.Services;
using TelviVo.ViewModel.Stores;

namespace TelviVo.ViewModel
{
    public class QuestionAnswerListViewPageVM : QuestionAnswerVMBase
    {
        #region Constructors
        public QuestionAnswerListViewPageVM(SurveyStore surveyStore, int questionGroupId, bool updateAssessment = false) : base( surveyStore, questionGroupId, updateAssessment)
        {
            
        }
        #endregion

        #region Public Functions
        public override void OnQuestionSelectedFromNavigation(int questionGroupId, int questionId)
        {
         
        }

        #endregion
    }
}
