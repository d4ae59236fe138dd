/*
 * Xamarin.Forms page whose whole layout comes from its paired XAML markup.
 */
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class SessionTimeOutPage : ContentPage
    {
        public SessionTimeOutPage()
        {
            // Loads the XAML-defined content; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
