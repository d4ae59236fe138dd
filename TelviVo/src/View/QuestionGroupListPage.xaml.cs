/*
 * Code-behind for a XAML-compiled page whose constructor loads the markup and blanks the
 * back-button title.
 */
using Plugin.Connectivity;
using TelviVo.CustomControls;
using TelviVo.DataModel.Enum;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionGroupListPage : ContentPage
    {
        public QuestionGroupListPage()
        {
            InitializeComponent();
            // The empty title applies to back buttons that return to this page, so they show no
            // text.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
