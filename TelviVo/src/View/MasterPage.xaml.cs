/*
 * A Xamarin.Forms content page with no code of its own; it only builds its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using TelviVo.DataAccess;
using TelviVo.DataModel;
using TelviVo.ViewModel;
using TelviVo.AttachedProperties;

using TelviVo.Services;

namespace TelviVo.View
{
    public partial class MasterPage : ContentPage
    {
        public MasterPage()
        {
            // Without this call, the page would show none of its XAML-declared controls.
            InitializeComponent();
        }
        
        
    }
}
