/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCompany
    {
        public SelectCompany()
        {
            // Builds the view's contents from its XAML markup.
            InitializeComponent();
        }
    }
}
