/*
 * Builds the page from its XAML and blanks its back-button title.
 */
namespace TelviVo.View
{
    using System;
    using TelviVo.ViewModel;
    using Xamarin.Forms;

    public partial class SurveyInstanceListPage : ContentPage
    {
        public SurveyInstanceListPage()
        {
            this.InitializeComponent();
            // This title appears on the back button of pages pushed above this one.
            NavigationPage.SetBackButtonTitle(this, String.Empty);
        }
    }
}
