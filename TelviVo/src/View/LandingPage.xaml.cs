/*
 * Xamarin.Forms page that loads its XAML, blanks the back-button title and ignores hardware back
 * presses while App.Instance.DoBack is false.
 */
using Xamarin.Forms;
using TelviVo.ViewModel;
using TelviVo.Services;
using TelviVo.Styles;

namespace TelviVo.View
{
    public partial class LandingPage : ContentPage
    {
        public LandingPage()
        {
            this.InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
         
        }

        protected override bool OnBackButtonPressed()
        {
            if (!App.Instance.DoBack)
            {
                // Returning true marks the press as handled, so the page stays where it is.
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
