using Unity;
using TelviVo;
using Xamarin.Forms;
using TelviVo.ViewModel;

namespace TelviVo.View
{
    /// <summary>
    /// The tab on the module content page for viewing related records considered to be "Child" records
    /// </summary>
    public partial class RelatedTab : ContentPage
    {

        /// <summary>
        /// Constructor for the view.
        /// </summary>
        public RelatedTab()
        {
            // Builds the layout from the XAML; named elements like ModuleSearchSelect are null
            // until this runs.
            InitializeComponent();
        }
    }
}
