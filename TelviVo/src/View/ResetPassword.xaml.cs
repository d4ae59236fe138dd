/*
 * Code-behind for a page whose layout is defined in XAML compiled at build time; the constructor
 * only loads that layout.
 */
namespace TelviVo.View
{
    using Xamarin.Forms.Xaml;

    /// <summary>
    ///     Reset password page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword
    {
        #region Constructor

        /// <summary>
        ///     Constructor
        /// </summary>
        public ResetPassword()
        {
            // Builds the XAML-declared elements, so any code added to this constructor must come
            // after this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
