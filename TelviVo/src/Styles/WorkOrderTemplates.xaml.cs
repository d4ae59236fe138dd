/*
 * Backs a XAML resource dictionary whose markup is compiled at build time instead of parsed at run
 * time.
 */
using TelviVo.Behaviors;
using TelviVo.ViewModel.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderTemplates : ResourceDictionary
    {
        public WorkOrderTemplates()
        {
            // Loads the compiled XAML entries, so without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
