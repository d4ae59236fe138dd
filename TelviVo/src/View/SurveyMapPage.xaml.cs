/*
 * Xamarin.Forms page whose constructor only builds its content from XAML markup.
 */
using Xamarin.Forms;

namespace TelviVo.View
{
	public partial class SurveyMapPage : ContentPage
	{
		public SurveyMapPage()
		{
			InitializeComponent();
		}
	}
}
