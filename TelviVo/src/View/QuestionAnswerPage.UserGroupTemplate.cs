/*
 * Builds the item template for a user-group row on the question-and-answer page as a one-row grid
 * with a tappable add icon and a status label. The factory creates no data itself; every binding
 * (the tap command, the label text and the styling condition) is resolved against the
 * BindingContext of each cell. Tapping the icon area runs ShowUserGroupModalCommand, and the
 * label's styling changes with UserGroupsSelected.
 */
using TelviVo.CustomControls;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private static DataTemplate CreateUserGroupTemplate()
        {
            // The lambda runs once for every item the template creates, so each cell gets its own
            // grid, recognizer and trigger.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // The star weights split the width 1.5 : 8.5, giving the icon column 15% and the
                // text column 85%.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8.5, GridUnitType.Star) });
                // A single auto-height row sizes to its tallest child.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var iconLayout = new StackLayout
                {
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(iconLayout, 0);
                Grid.SetRow(iconLayout, 0);

                // The recognizer sits on the padded StackLayout, so a tap anywhere in the 5-unit
                // padding also fires the command.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "ShowUserGroupModalCommand");
                iconLayout.GestureRecognizers.Add(tapGestureRecognizer);

                var addIcon = new IconLabel();
                // The converter turns the icon name into the value IconProperty expects.
                addIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_add_circle"));
                addIcon.FontSize = 32;
                addIcon.TextColor = Color.FromHex("#00CF97");
                addIcon.HorizontalOptions = LayoutOptions.Center;
                addIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
                iconLayout.Children.Add(addIcon);
                grid.Children.Add(iconLayout);

                var textLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(textLayout, 1);
                Grid.SetRow(textLayout, 0);

                var userGroupLabel = new Label
                {
                    TextColor = Color.Gray,
                    FontAttributes = FontAttributes.None,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Start
                };
                userGroupLabel.SetBinding(Label.TextProperty, "UserGroupText");

                // The binding's value is compared with "false"; while it matches, the setters
                // apply, and otherwise the label reverts to FontSize 12 and no font attributes.
                var noSelectionTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("UserGroupsSelected"),
                    Value = "false"
                };
                noSelectionTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
                noSelectionTrigger.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10d });
                userGroupLabel.Triggers.Add(noSelectionTrigger);

                textLayout.Children.Add(userGroupLabel);
                grid.Children.Add(textLayout);

                return grid;
            });
        }
    }
}
