/*
 * Code-behind for another XAML-defined content page with no logic beyond construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel;
using TelviVo.DataModel;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class WorkOrderTab : ContentPage
    {
        public WorkOrderTab()
        {
            // Loads the page's XAML tree; any setup touching its controls must follow this call.
            InitializeComponent();
          
        }
    }
}
