/*
 * Builds, in code, a data template for a tappable card. Each card is a two-row grid: the top row
 * shows the value of the item's primary module attribute, and the one-unit bottom row holds a thin
 * divider line. All bindings resolve against the item the template is applied to.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.CustomControls;

namespace TelviVo.Styles
{
    /// <summary>
    /// Used to store card templates for the whole application.
    /// </summary>
    [XamlFilePath("Styles\\DataTemplates\\CardTemplates.xaml")]
    public partial class CardTemplates : ResourceDictionary
    {
        /// <summary>
        /// Card showing the primary module attribute with a divider line below it;
        /// tapping the card navigates to the module details.
        /// </summary>
        private static DataTemplate CreateModuleAttributeCardTemplate()
        {
            // Each run of this factory creates new views, so cards never share a grid, label or
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                // Row 0 sizes to its content, while row 1 is fixed at one unit to hold the
                // divider.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(1) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var contentLayout = new StackLayout
                {
                    Padding = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(contentLayout, 0);
                Grid.SetColumn(contentLayout, 0);

                // The tap is attached only to the content layout in row 0, so touches on the
                // divider row do not fire the command.
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NavigateToModuleDetailsCommand"));
                contentLayout.GestureRecognizers.Add(tapGesture);

                var attributeLabel = new Label
                {
                    FontSize = 14,
                    TextColor = Color.Gray,
                    HeightRequest = 40,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Binding the label's context to PrimaryModuleAttributeContent means the Text
                // binding below reads Value from that object rather than from the card item.
                attributeLabel.SetBinding(BindableObject.BindingContextProperty, new Binding("PrimaryModuleAttributeContent"));
                attributeLabel.SetBinding(Label.TextProperty, new Binding("Value"));
                contentLayout.Children.Add(attributeLabel);
                grid.Children.Add(contentLayout);

                var dividerLayout = new StackLayout();
                Grid.SetRow(dividerLayout, 1);
                Grid.SetColumn(dividerLayout, 0);

                // Its one-unit height matches row 1, so the line fills the row's full height.
                var divider = new BoxView
                {
                    BackgroundColor = Color.FromRgb(229, 234, 245),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                dividerLayout.Children.Add(divider);
                grid.Children.Add(dividerLayout);

                return grid;
            });
        }
    }
}
