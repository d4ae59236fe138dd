/*
 * Tabbed page whose tabs come from a bindable list of view models. Each time ChildTabs is set to a
 * different list, every existing tab is removed. Then IoCService supplies one page for each view
 * model, chosen by the view model's runtime type. Each page gets its view model as BindingContext
 * and is added in list order.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections;
using TelviVo.ViewModel;
using TelviVo.Services;

namespace TelviVo.CustomControls
{
    public class BindableTabbedPage : TabbedPage
    {
        /// <summary>
        /// The default List is created once when the property is registered, so every page that
        /// never sets ChildTabs reads that same instance.
        /// </summary>
        public static readonly BindableProperty ChildTabsProperty = BindableProperty.Create("ChildTabs", typeof(IList<ViewModelBase>), typeof(BindableTabbedPage), new List<ViewModelBase>(), propertyChanged: OnChildTabsChanged);
        
        public List<ViewModelBase> ChildTabs
        {
            get
            {
                // The getter casts to List, so reading fails if the bound value is an IList that
                // is not a List.
                return (List<ViewModelBase>)GetValue(ChildTabsProperty);
            }
            set
            {
                SetValue(ChildTabsProperty, value);
            }
        }

        static void OnChildTabsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null || newValue == oldValue)
                return;

            var tabbedPage = bindable as BindableTabbedPage;
            if (tabbedPage == null)
                return;

            var tabSources = newValue as IList<ViewModelBase>;
            if (tabSources == null)
                return;

            // Tabs are rebuilt rather than merged, so an empty list leaves the page with no tabs.
            tabbedPage.Children.Clear();

            foreach (var tabItem in tabSources)
            {
                var newPage = IoCService.GetPage(tabItem.GetType(), false);
                newPage.BindingContext = tabItem;
                tabbedPage.Children.Add(newPage);
            }
        }
    }
}
