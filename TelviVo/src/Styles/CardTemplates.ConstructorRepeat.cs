/*
 * Resource dictionary filled from its compiled XAML counterpart.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardTemplates : ResourceDictionary
    {
        public CardTemplates()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
