/*
 * Code-behind for a content page whose layout is defined entirely in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel;
using TelviVo.DataModel;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

 
    public partial class SI7WorkOrderTab : ContentPage
    {
        public SI7WorkOrderTab()
        {
            // Builds the XAML-declared elements; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
