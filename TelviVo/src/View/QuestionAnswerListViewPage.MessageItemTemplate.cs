/*
 * Builds a list-item template that shows each bound item as small, centered red text inside a
 * stack layout.
 */
using Xamarin.Forms;

namespace TelviVo.View
{
    public  partial class QuestionAnswerListViewPage : ContentPage
    {
        private static DataTemplate CreateMessageItemTemplate()
        {
            // The factory builds new views each time the template is used, so items never share a
            // label.
            return new DataTemplate(() =>
            {
                var messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // Path "." binds the item itself, so the label shows the item's string form.
                messageLabel.SetBinding(Label.TextProperty, new Binding("."));

                var messageLayout = new StackLayout();
                messageLayout.Children.Add(messageLabel);
                return messageLayout;
            });
        }
    }
}
