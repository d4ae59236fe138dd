/*
 * Code-behind for a XAML page compiled at build time, whose constructor only builds its layout and
 * sets its back-button label.
 */
using TelviVo.ViewModel;
using TelviVo.CustomControls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CompanyAdminInfo : ContentPage
	{
		public CompanyAdminInfo()
		{
			InitializeComponent();

			// Pages pushed on top of this one show a back button with no title text.
			NavigationPage.SetBackButtonTitle(this, "");
		}		
	}
}
