namespace TelviVo.View
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    ///     About page; InitializeComponent creates the AboutPageViewModel the XAML declares.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            this.InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
