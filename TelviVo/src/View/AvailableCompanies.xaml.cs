/*
 * Xamarin.Forms page that lists available companies; the list constructor chains to the default
 * one so the XAML loads before a view model built from the list is bound.
 */
using System.Collections.Generic;
using TelviVo.CustomControls;
using TelviVo.DataAccess.Model;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableCompanies : ContentPage
    {
        public AvailableCompanies()
        {
            InitializeComponent();
            // An empty title leaves the back button on pages pushed from here without text.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        public AvailableCompanies(List<AvailableInstance> companyList) : this()
        {
            this.BindingContext = new AvailableCompaniesVM(companyList);
        }
    }
}
