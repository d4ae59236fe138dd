/*
 * Code-behind for a compiled XAML resource dictionary whose entries come from its paired markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TelviVo.CustomControls;

namespace TelviVo.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModuleAttributeSearchInputTemplates : ResourceDictionary
    {
        public ModuleAttributeSearchInputTemplates()
        {
            // Loads the markup's resources into this dictionary; without this call it stays empty.
            InitializeComponent();
        }
    }
}
