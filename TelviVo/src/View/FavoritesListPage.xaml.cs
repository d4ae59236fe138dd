/*
 * Code-behind for a XAML page whose constructor builds its layout and clears the back-button
 * label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel;
using TelviVo.CustomControls;
using Xamarin.Essentials;
using TelviVo.View;
using TelviVo.AttachedProperties;

namespace TelviVo.View
{		
	public partial class FavoritesListPage : ContentPage
	{
		public FavoritesListPage()
		{
			InitializeComponent();

			// The empty title means pages pushed above this one show a back button without text.
			NavigationPage.SetBackButtonTitle(this, "");
		}
	}
}
