/*
 * Builds, in code, two Xamarin.Forms data templates for the page's item lists. One shows a bound
 * string as small, centered red text. The other lays out an underlined link with an optional help
 * icon, and both controls bind their text, visibility and tap commands to properties of the item.
 */
using TelviVo.CustomControls;
using Xamarin.Forms;

namespace TelviVo.View
{
    /// <summary>
    /// Interaction logic for QuestionAnswerPage.xaml
    /// </summary>
    public partial class QuestionAnswerPage : ContentPage
    {
        private static DataTemplate CreateErrorStringTemplate()
        {
            // The factory lambda runs once for each realized item, so every item gets its own
            // label and layout.
            return new DataTemplate(() =>
            {
                var messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // Path "." binds to the item itself, so the item is displayed directly as the
                // message text.
                messageLabel.SetBinding(Label.TextProperty, ".");

                var container = new StackLayout();
                container.Children.Add(messageLabel);
                return container;
            });
        }

        private static DataTemplate CreateLinkTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10, 0, 10, 0)
                };

                var linkLabel = new UnderlineLabel
                {
                    TextColor = Color.Blue,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                linkLabel.SetBinding(Label.TextProperty, "LinkText");
                var linkTap = new TapGestureRecognizer();
                // The recognizer takes the item as its binding context, so a tap runs that item's
                // LinkTapCommand.
                linkTap.SetBinding(TapGestureRecognizer.CommandProperty, "LinkTapCommand");
                linkLabel.GestureRecognizers.Add(linkTap);
                content.Children.Add(linkLabel);

                var helpIcon = new IconLabel
                {
                    FontSize = 25,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // Visibility follows HasLinkHelpText, which hides the icon for items without help
                // text.
                helpIcon.SetBinding(VisualElement.IsVisibleProperty, "HasLinkHelpText");
                // The glyph is set once through the converter rather than bound, so every item
                // shows the same icon.
                helpIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_help_outline"));
                var helpTap = new TapGestureRecognizer();
                helpTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowHelpTextCommand");
                helpIcon.GestureRecognizers.Add(helpTap);
                content.Children.Add(helpIcon);

                container.Children.Add(content);
                return container;
            });
        }
    }
}
