/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled at build time.
 */
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SurveyTab : ContentPage
	{
		public SurveyTab ()
		{
			// Builds the controls declared in XAML; they exist only after this call.
			InitializeComponent ();
		}
	}
}
