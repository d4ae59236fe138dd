using SignaturePad.Forms;
using TelviVo.DataAccess;
using TelviVo.DataModel;
using TelviVo.Util;
using TelviVo.ViewModel;
using Xamarin.Forms;

namespace TelviVo.View
{
    /// <summary>
    /// This part declares no members; the other parts of the class supply them.
    /// </summary>
    public partial class QuestionAnswerPage : ContentPage
    {
    }
}
