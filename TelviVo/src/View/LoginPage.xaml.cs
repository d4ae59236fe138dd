namespace TelviVo.View
{
    using Xamarin.Forms.Xaml;

    /// <summary>
    ///     Login page; its LoginPageViewModel is set by NavigationService.SetRoot.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage
    {
        public LoginPage()
        {
            this.InitializeComponent();
        }
    }
}
