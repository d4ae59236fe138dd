/*
 * Builds a two-column answer row in code, with its layout values and all behavior taken from
 * bindings on the row's BindingContext. Tapping either cell runs the same bound
 * ShowDateTimePickerCommand. A HiddenTimePicker in the right cell shares TimeValue, SelectedTime,
 * Is24Hour and DateTimePickerToggle with the view model, so the picker's state and the chosen time
 * both travel through bindings. Each call returns a new Grid.
 */
using TelviVo.CustomControls;
using TelviVo.ViewModel;
using Xamarin.Forms;

namespace TelviVo.View
{ 
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        protected override void OnAppearing ()
        {
        }

        // Row of a time answer: clock icon on the left, chosen time on the right
        private static Grid CreateTimeAnswerTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The 1:9 star ratio with zero ColumnSpacing gives the icon a tenth of the width, so a
            // 300-unit row splits into 30 for the icon and 270 for the time.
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
            // Only the left corners are rounded here and only the right corners on the time cell,
            // so the shared CornerRadius shapes the outer corners of the pair.
            iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
            var iconTap = new TapGestureRecognizer();
            // The right cell binds the same command, so a tap anywhere in the row reaches one
            // handler.
            iconTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDateTimePickerCommand");
            iconBorder.GestureRecognizers.Add(iconTap);

            var iconStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            var icon = new IconLabel();
            // The converter turns the icon name string into the value IconProperty expects.
            icon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_access_time"));
            icon.SetValue(Label.FontSizeProperty, 24d);
            iconStack.Children.Add(icon);
            iconBorder.Children.Add(iconStack);
            grid.Children.Add(iconBorder);

            var timeBorder = new BorderedStackLayout
            {
                Padding = new Thickness(5, 10, 5, 10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(timeBorder, 0);
            Grid.SetColumn(timeBorder, 1);
            timeBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
            timeBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
            timeBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
            var timeTap = new TapGestureRecognizer();
            timeTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowDateTimePickerCommand");
            timeBorder.GestureRecognizers.Add(timeTap);

            var textStack = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };
            var timeText = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start
            };
            timeText.SetBinding(Label.TextProperty, "DateTimeText");
            textStack.Children.Add(timeText);
            timeBorder.Children.Add(textStack);

            var timePicker = new HiddenTimePicker();
            // The picker's Format takes its value from the view model's Is24Hour property.
            timePicker.SetBinding(HiddenTimePicker.FormatProperty, "Is24Hour");
            timePicker.SetBinding(HiddenTimePicker.TimeProperty, "TimeValue");
            timePicker.SetBinding(HiddenTimePicker.SelectedTimeProperty, "SelectedTime");
            // Whether the picker is displayed follows DateTimePickerToggle, so the view model
            // controls it through that property.
            timePicker.SetBinding(HiddenTimePicker.IsDisplayedProperty, "DateTimePickerToggle");
            // The picker is added after the text stack, inside the same tappable cell.
            timeBorder.Children.Add(timePicker);
            grid.Children.Add(timeBorder);

            return grid;
        }
    }
}
