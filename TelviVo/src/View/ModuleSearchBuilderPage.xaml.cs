/*
 * Page whose XAML-defined layout is loaded in the constructor, with its back-button title set.
 */
namespace TelviVo.View
{
    using TelviVo.CustomControls;
    using TelviVo.DataModel.Enum;

    using Xamarin.Forms;
    public partial class ModuleSearchBuilderPage : ContentPage
    {
        public ModuleSearchBuilderPage()
        {     
            InitializeComponent();
            // Applies to the back button on pages pushed above this one, which lead back here.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
