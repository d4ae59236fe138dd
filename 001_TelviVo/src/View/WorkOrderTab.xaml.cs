using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel;
using TelviVo.DataModel;
using TelviVo.ViewModel.Tabs;
using TelviVo.View.Popups;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class WorkOrderTab : ContentPage
    {
        public WorkOrderTab()
        {
            // Builds the page from XAML; CreateWorkOrderTemplate must exist in the merged
            // WorkOrderTemplates resources.
            InitializeComponent();
          
        }
    }
}
