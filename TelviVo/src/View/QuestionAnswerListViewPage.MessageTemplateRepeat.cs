/*
 * Builds a data template that shows an item as a small, centred, red label inside a stack layout.
 */
using TelviVo.DataModel.SignatureSubFolders;
using TelviVo.ViewModel;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        private static DataTemplate CreateMessageTemplate()
        {
            // The factory runs once for each templated item, so every item gets its own label and
            // layout.
            return new DataTemplate(() =>
            {
                var messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // The "." path binds to the whole binding context, so the item itself becomes the
                // label text.
                messageLabel.SetBinding(Label.TextProperty, ".");

                var layout = new StackLayout();
                layout.Children.Add(messageLabel);
                return layout;
            });
        }
    }
}
