/*
 * Static wrappers around Xamarin.Forms navigation that resolve pages from view models through
 * IoCService and act on whatever navigation stack the current main page exposes. Navigation uses a
 * tabbed page's selected child, otherwise a master-detail page's detail, otherwise the main page
 * itself. The push and pop methods pause for 250 ms and call DialogService.HideLoading, so a
 * loading indicator shown before navigating is dismissed.
 */
using System.Linq;
using System.Threading.Tasks;
using TelviVo.Model;
using TelviVo.ViewModel;
using TelviVo.ViewModel.Interfaces;
using Xamarin.Forms;

namespace TelviVo.Services
{
	public class NavigationService : NotificationService
	{
		/// <summary>
		/// Returns the detail page when the main page is a master-detail page with a detail set,
		/// and the main page otherwise.
		/// </summary>
		private static Page CurrentPage
		{
			get
			{
				if (Application.Current.MainPage is MasterDetailPage page && page.Detail != null)
					return page.Detail;

				return Application.Current.MainPage;
			}
		}

		private static MasterDetailPage MasterDetailPage
		{
			get
			{
				return Application.Current.MainPage as MasterDetailPage;
			}
		}

		private static INavigation Navigation
		{
			get
			{
				if (Application.Current.MainPage is TabbedPage tabPage)
				{
					// Returns null when the tabbed page has no selected child.
					return tabPage.CurrentPage?.Navigation;
				}

				var navigation = 
					(Application.Current.MainPage as MasterDetailPage)?.Detail?.Navigation ?? Application.Current.MainPage?.Navigation;

				return navigation;
			}
		}

		public static void SetPageTitle(string title, Page page=null)
        {
            if (page == null)
                CurrentPage.Title = title;
            else page.Title = title;

        }

        public static void HideSidebarMenu()
        {
            if(MasterDetailPage != null)
            {
                MasterDetailPage.IsPresented = false;
            }

        }

        public static async Task<string> DisplayActionSheet(string title, string cancel, string[] buttons)
        {
			return await CurrentPage.DisplayActionSheet(title, cancel, null, buttons);
		}

        /// <summary>
        /// is typically used within a control, to keep view models out of it
        /// </summary>
        public static async Task PushAsync(ContentPage page)
        {
            // A page that already has a parent is already in a visual tree, so it is not pushed
            // again.
            if (page.Parent != null)
                return;

            await Navigation.PushAsync(page);
            await Task.Delay(250);
            DialogService.HideLoading();
        }

        public static async Task PushAsync(ViewModelBase viewModel, string title=null, bool cashedCopy = false) {
            // The whole body is queued on the main thread, so the returned task completes before
            // the page is actually pushed.
            Device.BeginInvokeOnMainThread(async () => {
                // cashedCopy defaults to false here, so each push creates a new page instance
                // unless the caller asks for the cached one.
                var view = IoCService.GetPage(viewModel.GetType(), cashedCopy);
                view.BindingContext = viewModel;
                if (!string.IsNullOrWhiteSpace(title))
                    SetPageTitle(title, view);

                // The binding context and title are set before this check, so a cached page that
                // is already shown still takes the new view model.
                if (view.Parent != null)
                    return;

                // Unlike the other methods, this one waits and hides the loading indicator before
                // the push rather than after it.
                await Task.Delay(250);
                DialogService.HideLoading();

                await Navigation.PushAsync(view);
            });
        }

        /// <summary>
        /// Calls CleanupPage on the current page's view model, if it has one, before popping that
        /// page.
        /// </summary>
        public static async Task PopAsync()
        {
            (CurrentPage.BindingContext as IViewModelBase)?.CleanupPage();
            await Navigation.PopAsync();
            await Task.Delay(250);
            DialogService.HideLoading();

        }

        /// <summary>
        /// The parent check comes before binding, so a modal page that is already shown keeps its
        /// existing view model.
        /// </summary>
        public static async Task PushModalAsync (ViewModelBase viewModel, bool wrapInNavigation = false, bool cachedCopy=false) {
            var view = IoCService.GetPage(viewModel.GetType(), cachedCopy);
            if (view.Parent != null)
                return;

            view.BindingContext = viewModel;

            // Wrapping the page in a NavigationPage gives the modal its own navigation bar and
            // stack.
            await Navigation.PushModalAsync(wrapInNavigation ? new NavigationPage (view) : view);
            await Task.Delay(250);
            DialogService.HideLoading();
        }

        public static async Task PopModalAsync ()  {
            await Navigation.PopModalAsync();
            await Task.Delay(250);
            DialogService.HideLoading();
        }

        public static async Task PopToRootAsync(bool resetIoC=false)
        {
            // With resetIoC set, registrations and cached pages are rebuilt before the stack is
            // popped.
            if (resetIoC)
                IoCService.Reset();
            
            await Navigation.PopToRootAsync();
            await Task.Delay(250);
            DialogService.HideLoading();
        }

        public static void InsertPageBefore(Page page, Page before)
        {
            Navigation.InsertPageBefore(page, before);
        }

        /// <summary>
        /// Callers cannot await this async void method. It resolves the cached page by default and
        /// queues the main-page swap on the main thread.
        /// </summary>
        public static async void SetRoot (object viewModel, bool wrapInNavigation = true, string title=null)
        {
            var view = IoCService.GetPage(viewModel.GetType());
            view.BindingContext = viewModel;
            if(title!=null)
                SetPageTitle(title, view);

            Device.BeginInvokeOnMainThread (() => {
                Application.Current.MainPage = wrapInNavigation ? new NavigationPage (view) : view;
            });
            await Task.Delay(250);
            DialogService.HideLoading();
        }

        public static Page GetLastPage()
        {
            // Returns null when the navigation stack is empty.
            return Navigation.NavigationStack.LastOrDefault();
        }
    }
}
