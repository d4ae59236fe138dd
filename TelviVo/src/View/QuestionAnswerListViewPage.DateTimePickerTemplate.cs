/*
 * Builds in code a two-column row template for a date answer: a narrow calendar-icon cell and a
 * wide cell that shows the date text and holds a hidden date picker. Every changing value comes
 * from bindings on the BindingContext the grid later receives, so the grid keeps no state of its
 * own. Both cells run the same ShowDateTimePickerCommand. Each cell rounds only its outer corners
 * from CornerRadius, so together they look like one bordered box.
 */
namespace TelviVo.View
{
    using Xamarin.Forms;

    using TelviVo.CustomControls;

    public partial class QuestionAnswerListViewPage : ContentPage
    {
        private static Grid CreateDateTimePickerTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0d,
                RowSpacing = 0d
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The 1 and 9 star widths split the row 10% to 90%; at 300 units wide, the icon cell
            // gets 30 and the date cell 270.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

            var iconBorder = new BorderedStackLayout
            {
                Padding = new Thickness(5, 10, 5, 10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(iconBorder, 0);
            Grid.SetColumn(iconBorder, 0);
            // Only the left corners are rounded, so the edge shared with the date cell stays
            // square.
            iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
            var iconTap = new TapGestureRecognizer();
            // Both cells bind to the same command, so a tap anywhere on the row opens the picker.
            iconTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDateTimePickerCommand");
            iconBorder.GestureRecognizers.Add(iconTap);

            var iconStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            var icon = new IconLabel();
            // The glyph is fixed once by name through MaterialIconsConverter rather than bound, so
            // every row shows the same icon.
            icon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_date_range"));
            icon.SetValue(Label.FontSizeProperty, 24d);
            iconStack.Children.Add(icon);
            iconBorder.Children.Add(iconStack);
            grid.Children.Add(iconBorder);

            var dateBorder = new BorderedStackLayout
            {
                Padding = new Thickness(5, 10, 5, 10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(dateBorder, 0);
            Grid.SetColumn(dateBorder, 1);
            // Rounding the right corners mirrors the left corners of the icon cell.
            dateBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
            dateBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
            dateBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
            var dateTap = new TapGestureRecognizer();
            dateTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDateTimePickerCommand");
            dateBorder.GestureRecognizers.Add(dateTap);

            var dateStack = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };
            var dateLabel = new Label();
            dateLabel.SetBinding(Label.TextProperty, "DateTimeText");
            dateLabel.SetValue(Label.FontSizeProperty, 16d);
            dateLabel.HorizontalOptions = LayoutOptions.Start;
            dateStack.Children.Add(dateLabel);
            dateBorder.Children.Add(dateStack);

            // The picker is shown through IsDisplayed, bound to DateTimePickerToggle, rather than
            // by its own taps, and its MinDate and MaxDate bounds come from the context.
            var datePicker = new HiddenDatePicker();
            datePicker.SetBinding(HiddenDatePicker.DateProperty, "DateValue");
            datePicker.SetBinding(HiddenDatePicker.SelectedDateProperty, "SelectedDate");
            datePicker.SetBinding(HiddenDatePicker.MinimumDateProperty, "MinDate");
            datePicker.SetBinding(HiddenDatePicker.MaximumDateProperty, "MaxDate");
            datePicker.SetBinding(HiddenDatePicker.IsDisplayedProperty, "DateTimePickerToggle");
            dateBorder.Children.Add(datePicker);
            grid.Children.Add(dateBorder);

            // The grid is returned unbound, so its bindings resolve only once a caller sets its
            // BindingContext.
            return grid;
        }
    }
}
