/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and blanks the
 * back-button title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssessmentInstancesListPage : ContentPage
	{
        public AssessmentInstancesListPage()
        {
            InitializeComponent();

            // Pages pushed on top of this one then show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
