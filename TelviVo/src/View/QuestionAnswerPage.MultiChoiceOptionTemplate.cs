/*
 * Builds the item template for multiple-choice answer options. Each item becomes a row with a
 * check-box icon beside the option text, and a trigger on the item's IsSelected value swaps the
 * empty box icon for a checked one. The method is static, so the page can supply it to a list
 * without an instance.
 */
using Xamarin.Forms;
using TelviVo.CustomControls;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        internal static DataTemplate CreateMultiChoiceOptionTemplate()
        {
            // The lambda runs once per created item, so each row gets its own converter, controls
            // and trigger rather than sharing them.
            return new DataTemplate(() =>
            {
                var iconConverter = new MaterialIconsConverter();

                var checkIcon = new IconLabel
                {
                    FontSize = 20d,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(checkIcon, 0);
                Grid.SetColumn(checkIcon, 0);
                // The empty box is the default icon; the trigger below overrides it only while its
                // condition holds, and the default comes back when it stops holding.
                checkIcon.SetValue(IconLabel.IconProperty, iconConverter.ConvertFromInvariantString("ic_check_box_outline_blank"));

                var selectedTrigger = new DataTrigger(typeof(IconLabel))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "true"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = IconLabel.IconProperty,
                    Value = iconConverter.ConvertFromInvariantString("ic_check_box")
                });
                checkIcon.Triggers.Add(selectedTrigger);

                var valueLabel = new Label
                {
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // The path requires the item's binding context to expose ValueListValue with a
                // Value member.
                valueLabel.SetBinding(Label.TextProperty, new Binding("ValueListValue.Value"));
                Grid.SetRow(valueLabel, 0);
                Grid.SetColumn(valueLabel, 1);

                var grid = new Grid
                {
                    ColumnSpacing = 10d
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star widths split the leftover space 2:8. For a 300-unit grid, minus 10 spacing,
                // the icon column gets 58 and the text 232.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                grid.Children.Add(checkIcon);
                grid.Children.Add(valueLabel);

                // Vertical padding of 10 above and below spaces the option rows apart around the
                // grid.
                var container = new StackLayout
                {
                    Padding = new Thickness(0d, 10d, 0d, 10d),
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                container.Children.Add(grid);

                return container;
            });
        }
    }
}
