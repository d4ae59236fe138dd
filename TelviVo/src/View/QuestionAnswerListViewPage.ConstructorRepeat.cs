/*
 * A Xamarin.Forms page that loads its compiled XAML and can build a list item template that shows
 * each item as small, centered red text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        public QuestionAnswerListViewPage()
        {
            // Builds the controls declared in XAML; fields bound to them are null before this
            // runs.
            InitializeComponent();
        }

        private static DataTemplate CreateMessageItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();
                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // The "." path binds the label to the whole item rather than to one of its
                // properties.
                label.SetBinding(Label.TextProperty, new Binding("."));
                layout.Children.Add(label);
                return layout;
            });
        }
    }
}
