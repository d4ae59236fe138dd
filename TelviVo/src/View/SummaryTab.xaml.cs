/*
 * Xamarin.Forms content page whose constructor loads its XAML-defined layout through
 * InitializeComponent.
 */
using TelviVo.ViewModel;

using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class SummaryTab : ContentPage
    {
        public SummaryTab ()
        {
            InitializeComponent ();
        }
    }
}
