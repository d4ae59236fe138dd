/*
 * Shows a single view built from a DataTemplate: whenever ItemTemplate changes, the template is
 * instantiated anew and becomes the content, and clearing it empties the content.
 */
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class DataTemplateView : ContentView
    {
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate),
                typeof(DataTemplateView), null, propertyChanged: OnItemTemplateChanged);

        static void OnItemTemplateChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = (DataTemplateView)bindable;

            if (view.ItemTemplate != null)
            {
                // CreateContent builds a fresh object on each change, and the cast requires the
                // template's root to be a View.
                var root = (Xamarin.Forms.View)view.ItemTemplate.CreateContent();
                view.Content = root;
            }
            else
            {
                view.Content = null;
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
    }
}
