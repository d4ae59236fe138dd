/*
 * Code-behind for a master-detail XAML page that loads its compiled layout, then sets its
 * navigation back-button title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
