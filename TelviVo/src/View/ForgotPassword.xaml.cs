namespace TelviVo.View
{
    using Xamarin.Forms.Xaml;

    /// <summary>
    ///     Forgot password page; ModalService sets its ForgotPasswordVM.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword
    {
        public ForgotPassword()
        {
            this.InitializeComponent();
        }
    }
}
