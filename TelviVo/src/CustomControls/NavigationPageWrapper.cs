/*
 * Navigation page that, on each pop, calls CleanupPage on the removed page's view model and then
 * PageReactivated on the view model of the page now on top; binding contexts that do not implement
 * IViewModelBase are skipped.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
	public class NavigationPageWrapper : NavigationPage
	{
		public NavigationPageWrapper(Page content) : base(content)
		{
			Init();
		}

		private void Init()
		{
			Popped += (sender, e) =>
			{
				if(e.Page != null)
				{
					var viewModel = e.Page.BindingContext as ViewModel.Interfaces.IViewModelBase;
					viewModel?.CleanupPage();
				}

				var view = (NavigationPageWrapper)sender;
				if(view != null)
				{
					var viewModel = view.CurrentPage.BindingContext as ViewModel.Interfaces.IViewModelBase;
					viewModel?.PageReactivated();
				}
			};
		}
	}
}
