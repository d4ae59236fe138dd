using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyManagerPage : ContentPage
    {

        /// <summary>
        /// Sets no BindingContext; the XAML bindings stay empty until one is assigned.
        /// </summary>
        public SurveyManagerPage()
        {
			// Must run first; named elements are null until this builds the tree.
			InitializeComponent();

            //On iPhone the back button title is set to "Back". An empty string is provided as a name so that
            //the back button does not display text.
            //Remove this if back button text is desired
            NavigationPage.SetBackButtonTitle(this, string.Empty);
		}
    }
}
