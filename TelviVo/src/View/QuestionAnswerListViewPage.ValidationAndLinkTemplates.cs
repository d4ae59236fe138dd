/*
 * Builds two Xamarin.Forms data templates for the question-answer page, each creating a fresh view
 * tree per bound item. One shows the item itself as small, red, centred text. The other shows an
 * underlined tappable link beside a help icon, with a help-text panel below. All bindings are path
 * strings resolved against each item's binding context, so renaming view-model members breaks them
 * without a compile error.
 */
using TelviVo.CustomControls;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        private DataTemplate CreateValidationMessageTemplate()
        {
            // The factory lambda runs for each templated item, so items never share a label
            // instance.
            return new DataTemplate(() =>
            {
                var messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // The "." path binds to the binding context itself, so the item is expected to be
                // the message text.
                messageLabel.SetBinding(Label.TextProperty, ".");

                var layout = new StackLayout();
                layout.Children.Add(messageLabel);
                return layout;
            });
        }

        private DataTemplate CreateLinkHelpTextTemplate()
        {
            return new DataTemplate(() =>
            {
                var linkLabel = new UnderlineLabel
                {
                    TextColor = Color.Blue,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                linkLabel.SetBinding(Label.TextProperty, "LinkText");
                var linkTap = new TapGestureRecognizer();
                // The command comes from the item, so each link invokes its own item's command.
                linkTap.SetBinding(TapGestureRecognizer.CommandProperty, "LinkTapCommand");
                linkLabel.GestureRecognizers.Add(linkTap);

                var helpIcon = new IconLabel
                {
                    FontSize = 25,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // Items that report no help text show only the link, with no icon.
                helpIcon.SetBinding(VisualElement.IsVisibleProperty, "HasLinkHelpText");
                // The glyph is assigned once rather than bound because it is identical for every
                // item.
                helpIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_help_outline"));
                var helpTap = new TapGestureRecognizer();
                // Tapping runs the item's command, but the panel below appears only when
                // HelpTextIsVisible becomes true.
                helpTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowHelpTextCommand");
                helpIcon.GestureRecognizers.Add(helpTap);

                var linkLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                linkLayout.Children.Add(linkLabel);
                linkLayout.Children.Add(helpIcon);

                var helpTextLabel = new Label
                {
                    FontSize = 16
                };
                // The dotted path reads HelpText from the item's QuestionDto.
                helpTextLabel.SetBinding(Label.TextProperty, "QuestionDto.HelpText");

                var helpTextLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                helpTextLayout.SetBinding(VisualElement.IsVisibleProperty, "HelpTextIsVisible");
                helpTextLayout.Children.Add(helpTextLabel);

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The link row sits above the help-text panel.
                layout.Children.Add(linkLayout);
                layout.Children.Add(helpTextLayout);
                return layout;
            });
        }
    }
}
