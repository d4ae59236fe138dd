using SignaturePad.Forms;
using TelviVo.DataAccess;
using TelviVo.DataModel;
using TelviVo.Util;
using TelviVo.ViewModel;
using Xamarin.Forms;

namespace TelviVo.View
{
    /// <summary>
    /// Declares no members, so it behaves exactly like a plain ContentPage.
    /// </summary>
    public class QuestionAnswerPage : ContentPage
    {
    }
}
