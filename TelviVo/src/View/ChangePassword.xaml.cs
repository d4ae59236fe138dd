/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
namespace TelviVo.View
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	using TelviVo.CustomControls;
	using TelviVo.ViewModel;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangePassword : ContentPage
	{

		public ChangePassword()
		{
			// Builds the XAML-defined controls, which stay unset before this call.
			InitializeComponent();
		}
	}
}
