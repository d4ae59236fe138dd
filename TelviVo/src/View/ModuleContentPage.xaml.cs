/*
 * Tabbed page that hides the back-button title and lets back presses through only when the
 * app-wide DoBack flag allows.
 */
using TelviVo.CustomControls;

using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class ModuleContentPage : BindableTabbedPage
    {
        public ModuleContentPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override bool OnBackButtonPressed()
        {

            // Returning true consumes the press, so the page stays put while DoBack is false.
            if (App.Instance.DoBack)
                return base.OnBackButtonPressed();
            else
                return true;

        }
    }
}
