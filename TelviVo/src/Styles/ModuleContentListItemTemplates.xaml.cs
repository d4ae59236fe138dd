/*
 * Code-behind for a XAML resource dictionary whose entries load at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel.ValueConverters;
using TelviVo.CustomControls;


namespace TelviVo.Styles
{
    public partial class ModuleContentListItemTemplate : ResourceDictionary
    {
        public ModuleContentListItemTemplate()
        {
            // Without this call the XAML-declared entries never load and the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
