/*
 * Code-behind for a XAML-compiled page whose constructor just builds the controls defined in
 * markup.
 */
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnterCommentsPage : ContentPage
	{
		public EnterCommentsPage()
		{
			InitializeComponent();
		}
	}
}
