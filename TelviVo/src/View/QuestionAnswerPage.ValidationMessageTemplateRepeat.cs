/*
 * Builds a template that shows each bound item as small, centered red text inside a stack layout,
 * for use wherever validation messages are listed.
 */
using Plugin.Connectivity;
using TelviVo.CustomControls;
using TelviVo.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private static DataTemplate CreateValidationMessageTemplate()
        {
            // The factory runs once for each rendered item, so every item gets its own label and
            // layout.
            return new DataTemplate(() =>
            {
                var messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // The "." path binds to the item itself, not to one of its properties.
                messageLabel.SetBinding(Label.TextProperty, new Binding("."));

                var layout = new StackLayout();
                layout.Children.Add(messageLabel);
                return layout;
            });
        }
    }
}
