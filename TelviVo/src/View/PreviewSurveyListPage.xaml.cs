/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML layout and blanks its
 * back-button title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel;
using TelviVo.DataModel;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewSurveyListPage : ContentPage
    {
        public PreviewSurveyListPage()
        {
            InitializeComponent();

            // An empty title leaves the back button of pages pushed above this one without text.
            NavigationPage.SetBackButtonTitle(this, "");
        }       
    }
}
