/*
 * Code-behind for a Xamarin.Forms content page; its constructor only loads the layout from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel;
using TelviVo.ViewModel.ValueConverters;
using TelviVo.DataModel.Enum;
using TelviVo.DataAccess;

namespace TelviVo.View
{
    public partial class SearchConditionsPage : ContentPage
    {
        public SearchConditionsPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
