/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor only builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayPlacesNearMePage
    {
        public DisplayPlacesNearMePage()
        {
            InitializeComponent();
        }
    }
}
