/*
 * Builds a data template that shows each bound item as small, centered red text inside a stack
 * layout.
 */
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private static DataTemplate CreateMessageItemTemplate()
        {
            // The factory runs for each item the template renders, so every row gets its own label
            // and layout.
            return new DataTemplate(() =>
            {
                Label messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // The path "." binds to the item itself, so its string form becomes the label's
                // text.
                messageLabel.SetBinding(Label.TextProperty, new Binding("."));

                StackLayout itemLayout = new StackLayout();
                itemLayout.Children.Add(messageLabel);
                return itemLayout;
            });
        }
    }
}
