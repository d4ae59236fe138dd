/*
 * Page code-behind that builds its XAML layout and publishes each search result's appearance
 * through MessagingCenter.
 */
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class SearchResults : ContentPage
    {
        public SearchResults()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            SearchResultsList.ItemAppearing += (s, e) =>
            {
                // Fires for every appearing item, not only the last, so subscribers must inspect
                // the event arguments.
                MessagingCenter.Send(this, "Search:LastResultShown", e);
            };
        }
    }
}
