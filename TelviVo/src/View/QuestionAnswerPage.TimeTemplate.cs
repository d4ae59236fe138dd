/*
 * Builds a DataTemplate that draws one two-column row for a date-time question. The narrow left
 * cell holds a clock icon, and the wide right cell shows the bound date-time text above a hidden
 * time picker. Every changing value comes from the row's binding context: CornerRadius,
 * ShowDateTimePickerCommand, DateTimeText, Is24Hour, TimeValue, SelectedTime and
 * DateTimePickerToggle. The template itself only builds the layout and wires these bindings.
 * Tapping either cell runs the same command.
 */
using TelviVo.CustomControls;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private static DataTemplate CreateDateTimeTemplate()
        {
            // The lambda runs each time the template creates content, so every row gets its own
            // grid, controls and gesture recognizers instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var dateTimeGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                dateTimeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The star widths split the row 1:9 between the two columns. For example, a
                // 300-unit-wide row gives the icon column 30 units and the text column 270.
                dateTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                dateTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

                #region AddingDatetimeControl

                var iconLabelDatePicker = new IconLabel
                {
                    FontSize = 24
                };
                // The icon name is turned into the value that IconProperty expects through the
                // converter, and it is set once as a fixed value rather than bound.
                iconLabelDatePicker.SetValue(IconLabel.IconProperty,
                    new MaterialIconsConverter()
                        .ConvertFromInvariantString("ic_access_time"));

                var iconStackDatePicker = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center
                };
                iconStackDatePicker.Children.Add(iconLabelDatePicker);
                var borderedStackDatePicker = new BorderedStackLayout
                {
                    Padding = new Thickness(5, 10),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Only the left corners of the icon cell take the bound radius, and the text cell
                // takes only its right corners. Together the two gray-bordered cells look like one
                // rounded box split in two.
                borderedStackDatePicker.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty,
                    new Binding("CornerRadius"));
                borderedStackDatePicker.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty,
                    new Binding("CornerRadius"));
                borderedStackDatePicker.SetValue(BorderedStackLayout.BorderColorProperty,
                    Color.Gray);
                var dateTapGes = new TapGestureRecognizer
                {
                };
                // The command path is resolved against the row's binding context, so the view
                // model decides what a tap does.
                dateTapGes.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowDateTimePickerCommand"));
                borderedStackDatePicker.GestureRecognizers.Add(dateTapGes);

                borderedStackDatePicker.Children.Add(iconStackDatePicker);

                var borderedStackTimePicker = new BorderedStackLayout
                {
                    Padding = new Thickness(5, 10),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                borderedStackTimePicker.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty,
                    new Binding("CornerRadius"));
                borderedStackTimePicker.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty,
                    new Binding("CornerRadius"));
                borderedStackTimePicker.SetValue(BorderedStackLayout.BorderColorProperty,
                    Color.Gray);
                var datetimeTapGes = new TapGestureRecognizer
                {

                };
                // This recognizer binds to the same command as the icon cell's, so a tap on either
                // half of the row starts the same action.
                datetimeTapGes.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowDateTimePickerCommand"));
                borderedStackTimePicker.GestureRecognizers.Add(datetimeTapGes);

                var datetimeStackLayout = new StackLayout
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Start
                };
                var datetimeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 16
                };
                // The label shows whatever string the view model puts in DateTimeText.
                datetimeLabel.SetBinding(Label.TextProperty, new Binding("DateTimeText"));
                datetimeStackLayout.Children.Add(datetimeLabel);
                borderedStackTimePicker.Children.Add(datetimeStackLayout);

                var hiddenTimePicker = new HiddenTimePicker
                {
                };
                // Format is bound to Is24Hour, and the picker's visibility follows
                // DateTimePickerToggle.
                hiddenTimePicker.SetBinding(HiddenTimePicker.FormatProperty,
                    new Binding("Is24Hour"));
                hiddenTimePicker.SetBinding(HiddenTimePicker.TimeProperty,
                    new Binding("TimeValue"));
                hiddenTimePicker.SetBinding(HiddenTimePicker.SelectedTimeProperty,
                    new Binding("SelectedTime"));
                hiddenTimePicker.SetBinding(HiddenTimePicker.IsDisplayedProperty,
                    new Binding("DateTimePickerToggle"));
                // The picker sits inside the text cell, so it lives in the same cell as the
                // displayed value.
                borderedStackTimePicker.Children.Add(hiddenTimePicker);
                #endregion AddingDatetimeControl

                // The icon cell goes in column 0 and the text cell in column 1, and both share the
                // single auto-height row.
                dateTimeGrid.Children.Add(borderedStackDatePicker, 0, 0);
                dateTimeGrid.Children.Add(borderedStackTimePicker, 1, 0);

                return dateTimeGrid;
            });
        }
    }
}
