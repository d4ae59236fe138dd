/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and clears its
 * back-button title.
 */
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPageSettingsPage : ContentPage
    {
        public LandingPageSettingsPage()
        {
            InitializeComponent();
            // Pages pushed on top of this one show their back button without a text label.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
