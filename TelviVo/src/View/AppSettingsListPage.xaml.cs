/*
 * Code-behind that builds this page from compiled XAML and blanks its back-button title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using TelviVo.CustomControls;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingsListPage : ContentPage
    {
        public AppSettingsListPage()
        {
            InitializeComponent();
            // Pages pushed on top of this one show a back button without text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
