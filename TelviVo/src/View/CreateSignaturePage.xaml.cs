/*
 * Code-behind for a XAML content page whose constructor only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSignaturePage : ContentPage
    {
        public CreateSignaturePage()
        {
            InitializeComponent();
        }
    }
}
