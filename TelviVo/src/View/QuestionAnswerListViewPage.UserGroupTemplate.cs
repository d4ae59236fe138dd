/*
 * Builds, in code, the cell for the user-group row of the question-answer list: a two-column grid
 * with a tappable add icon on the left and a gray caption on the right. CreateUserGroupTemplate
 * wraps LoadUserGroupTemplate in a DataTemplate, so a new grid is built each time the list needs a
 * cell. All bindings resolve against that cell's binding context, which must expose
 * ShowUserGroupModalCommand, UserGroupText and UserGroupsSelected.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        private static DataTemplate CreateUserGroupTemplate()
        {
            return new DataTemplate(LoadUserGroupTemplate);
        }

        private static object LoadUserGroupTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // The star widths split the row 1.5 to 8.5, so the icon column gets 15% of the width
            // and the text column 85%.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var addLayout = new StackLayout
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(addLayout, 0);
            Grid.SetRow(addLayout, 0);

            // The recognizer sits on the padded layout, not the icon, so a tap anywhere in the
            // left column runs the bound command.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowUserGroupModalCommand"));
            addLayout.GestureRecognizers.Add(tapGesture);

            var addIcon = new IconLabel
            {
                FontSize = 32,
                TextColor = Color.FromHex("#00CF97"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The glyph goes through the converter's invariant-string conversion, the same path a
            // XAML attribute value would take.
            addIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_add_circle"));
            addLayout.Children.Add(addIcon);
            grid.Children.Add(addLayout);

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
            userGroupLabel.SetBinding(Label.TextProperty, new Binding("UserGroupText"));

            // While the bound UserGroupsSelected value matches this trigger's Value, the caption
            // is italic at size 10 instead of plain at 12; once it stops matching, the label's own
            // settings return.
            var notSelectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("UserGroupsSelected"),
                Value = "false"
            };
            notSelectedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
            // The literal is written as a double to match the type of the FontSize property.
            notSelectedTrigger.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10.0 });
            userGroupLabel.Triggers.Add(notSelectedTrigger);

            textLayout.Children.Add(userGroupLabel);
            grid.Children.Add(textLayout);

            return grid;
        }
    }
}
