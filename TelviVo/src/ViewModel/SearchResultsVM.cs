/*
 * View model for a paged search over module content. The constructor subscribes to the view's
 * "Search:LastResultShown" message and starts loading the first page. When the view reports that
 * the bottom row has appeared, OnItemAppearing calls SearchNext for the next page. SearchNext runs
 * the query on a worker thread, hands new rows to the main thread and updates the message, loading
 * and end-of-results properties the page binds to. The shared _searchRequest carries the page
 * number between calls. CleanupPage undoes the subscription.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class SearchResultsVM : ViewModelBase
    {
        private bool _showMessageContainer;
        private bool _showLoading;
        private bool _endOfResults;
        private ObservableCollection<ModuleContentVM> _resultsList;
        /// <summary>
        /// Its Page value is advanced in place by SearchNext, so it always names the last page
        /// requested.
        /// </summary>
        private ModuleContentSearchRequest _searchRequest;
        private string _message = "";
        private ModuleHydratedDTO _module;

        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyPropertyChanged("Message"); }
        }
        public bool ShowMessageContainer
        {
            get { return _showMessageContainer; }
            set { _showMessageContainer = value; NotifyPropertyChanged("ShowMessageContainer"); }
        }
        public bool ShowLoading
        {
            get { return _showLoading; }
            set { _showLoading = value; NotifyPropertyChanged("ShowLoading"); }
        }
        public bool EndOfResults
        {
            get { return _endOfResults; }
            set { _endOfResults = value; NotifyPropertyChanged("EndOfResults"); }
        }
        public ObservableCollection<ModuleContentVM> ResultsList
        {
            get { return _resultsList; }
            set { _resultsList = value; NotifyPropertyChanged("ResultsList"); }
        }

        public SearchResultsVM(ModuleContentSearchRequest searchRequest, ModuleHydratedDTO hydratedModule) : base()
        {
            // Paired with the Unsubscribe in CleanupPage; without that, MessagingCenter would keep
            // routing scroll events to this instance.
            MessagingCenter.Subscribe<SearchResults, ItemVisibilityEventArgs>(this, "Search:LastResultShown", OnItemAppearing);

            ResultsList = new ObservableCollection<ModuleContentVM>();
            _searchRequest = searchRequest;
            _module = hydratedModule;
            
            SetMessage("Searching", true);

            // Loads the page number the request arrived with. The call is not awaited, so the
            // constructor returns while the search is still running.
            SearchNext(false);
        }

        public override void CleanupPage()
        {
            base.CleanupPage();
            // Tells subscribers that this results page is going away so they can clear the search
            // form.
            MessagingCenter.Send<SearchResultsVM>(this, "SearchResultsVM:ResetSearchFields");
            MessagingCenter.Unsubscribe<SearchResults, ItemVisibilityEventArgs>(this, "Search:LastResultShown");
        }

        async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (ResultsList.Count == 0 ||
                e == null ||
                e.Item == null)
                return;

            ModuleContentVM bottomResult = ResultsList.ElementAtOrDefault(ResultsList.Count - 1);

            if (bottomResult == null)
                return;

            // A reference comparison, so only the last loaded row triggers paging.
            if (e.Item == bottomResult)
            {
                // If fewer than a full page is loaded, the first page was already short and there
                // is nothing more to fetch. For example, 12 rows with PageSize 20 stops here.
                if (ResultsList.Count >= _searchRequest.PageSize)
                    SearchNext();
            }
        }

        public async Task SearchNext(bool incrementPageNumber = true)
        {
            // Nothing in this class clears EndOfResults, so once set, every later call ends here.
            if (EndOfResults)
                return;

            ShowLoading = true;
            await Task.Run(() =>
            {
                try
                {
                    // The page advances before the query and is not rolled back if the query
                    // throws.
                    if (incrementPageNumber)
                        _searchRequest.Page++;

                    // Result blocks this worker thread until the search finishes, and a failure
                    // inside the task surfaces wrapped in AggregateException.
                    var results = SearchRequestService.Search(_searchRequest, _module, SearchType.ModuleContent).Result;

                    if (results.Count > 0)
                    {
                        // Worked out here because the adds below run later on the main thread, so
                        // ResultsList.Count does not yet include them. For example, 20 loaded plus
                        // 20 new gives 40.
                        var loadedCount = ResultsList.Count + results.Count;
                        // The list is bound to the UI, so it is changed only on the main thread.
                        Device.BeginInvokeOnMainThread(() => results.ForEach(r => ResultsList.Add(r)));
                        SetMessage("", false);

                        // The count covers every page loaded so far, so this only fires while the
                        // total stays under one page; past that, the end is reached only when a
                        // page comes back empty.
                        if (loadedCount < _searchRequest.PageSize)
                            SetEndOfResults();
                    }
                    else
                    {
                        // An empty first page means no matches at all. An empty later page marks
                        // the end of the results.
                        if (ResultsList.Count == 0)
                            SetMessage("No Results Found", true);

                        else
                            SetEndOfResults();
                    }

                    //handles the scenario when the scanner searches by serial number
                    if (results.Count == 1 && !incrementPageNumber)
                        results.FirstOrDefault().NavigateToModuleDetails(); //auto navigates you to module detail page
                }
                catch (Exception e)
                {
                    //send exception to appcenter crash reporting
                    var properties = new Dictionary<string, string> { { "Analytics Message", "Exception in SearchResultsVM:SearchNext." } };
                    Crashes.TrackError(e, properties);
                    //log exception
                    UoW.Logs.LogMessage(new LogDTO { Ex = e, Message = "Exception in SearchResultsVM:SearchNext." });
                    //alert user
                    try
                    {
                        // Failures surfaced through Result arrive as AggregateException and skip
                        // this alert. Any other exception type shows it.
                        if (e.GetType() != typeof(AggregateException)) //if exception is an AggregateException, dont display alert
                            NotificationService.DialogService.PresentOKAlert("Search Error", "An error occurred while searching, please try again.", "Ok");
                    }
                    catch (System.Exception) //catching any exceptions with attempting to display alert
                    {
                        NotificationService.DialogService.PresentOKAlert("Search Error", "An error occurred while searching, please try again.", "Ok");
                    }

                    //navigate user to search form
                    Device.BeginInvokeOnMainThread(() => NavigationService.PopAsync());
                }
            });
            // Reached after both the success path and the error path, so the spinner is cleared
            // either way.
            ShowLoading = false;
            RemoveNavigationStack();
        }

        /// <summary>
        /// Casts assume MainPage is a MasterDetailPage whose Detail is a NavigationPage; any other
        /// shell throws InvalidCastException.
        /// </summary>
        private void RemoveNavigationStack()
        {
            //removes scanner pages from the navigation stack
            var navigation = ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage.Navigation;

            // ToList takes a snapshot, because RemovePage changes NavigationStack while the loop
            // runs.
            foreach (var page in navigation.NavigationStack.ToList())
            {
                if (page.GetType() == typeof(ZXing.Net.Mobile.Forms.ZXingScannerPage))
                    navigation.RemovePage(page);
            }
        }
        
        private void SetMessage(string message, bool showMessageContainer)
        {
            Message = message;
            ShowMessageContainer = showMessageContainer;
        }

        /// <summary>
        /// Leaves ShowMessageContainer as it is, so this text shows only while the container is
        /// already visible.
        /// </summary>
        private void SetEndOfResults()
        {
            Message = "All Results Shown";
            EndOfResults = true;
        }
    }
}
