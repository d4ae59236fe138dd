/*
 * Builds the content for a date answer: a bordered icon cell and a bordered text cell side by
 * side, with a HiddenDatePicker placed inside the text cell. Every binding is a string path, so
 * the grid only shows data once it gets a BindingContext that exposes CornerRadius,
 * ShowDateTimePickerCommand, DateTimeText, DateValue, SelectedDate, MinDate, MaxDate and
 * DateTimePickerToggle. Both cells bind their taps to the same command, so tapping either cell has
 * the same effect.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        /// <summary>
        /// Static and builds everything afresh, so each call returns a separate grid that shares no
        /// views with any other call.
        /// </summary>
        private static Grid CreateDateTimeTemplateContent()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Star widths split the row 1:9, so on a 300-unit width the icon cell gets 30 and the
            // text cell 270.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

            var iconBorder = new BorderedStackLayout
            {
                Padding = new Thickness(5, 10, 5, 10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(iconBorder, 0);
            Grid.SetColumn(iconBorder, 0);
            // Only the left corners are rounded here, and only the right corners on the text cell,
            // so the two borders together form one rounded box.
            iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

            var iconTap = new TapGestureRecognizer();
            iconTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDateTimePickerCommand");
            iconBorder.GestureRecognizers.Add(iconTap);

            var iconStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };

            var dateIcon = new IconLabel();
            // The converter turns the icon name into the value that IconProperty takes.
            dateIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_date_range"));
            dateIcon.FontSize = 24;

            iconStack.Children.Add(dateIcon);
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
            dateBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
            dateBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
            dateBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

            // A second recognizer with the same command binding makes the wider text cell tappable
            // too.
            var dateTap = new TapGestureRecognizer();
            dateTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDateTimePickerCommand");
            dateBorder.GestureRecognizers.Add(dateTap);

            var textStack = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var dateText = new Label();
            dateText.SetBinding(Label.TextProperty, "DateTimeText");
            dateText.FontSize = 16;
            dateText.HorizontalOptions = LayoutOptions.Start;

            textStack.Children.Add(dateText);
            dateBorder.Children.Add(textStack);

            var datePicker = new HiddenDatePicker();
            // The picker's date values come from the bound object, and MinDate and MaxDate limit
            // the range it offers.
            datePicker.SetBinding(HiddenDatePicker.DateProperty, "DateValue");
            datePicker.SetBinding(HiddenDatePicker.SelectedDateProperty, "SelectedDate");
            datePicker.SetBinding(HiddenDatePicker.MinimumDateProperty, "MinDate");
            datePicker.SetBinding(HiddenDatePicker.MaximumDateProperty, "MaxDate");
            // Whether the picker is displayed follows DateTimePickerToggle on the bound object and
            // is not set in this method.
            datePicker.SetBinding(HiddenDatePicker.IsDisplayedProperty, "DateTimePickerToggle");

            // Added inside dateBorder after the text stack, so the picker sits in the text cell
            // and is not a separate child of the grid.
            dateBorder.Children.Add(datePicker);
            grid.Children.Add(dateBorder);

            return grid;
        }
    }
}
