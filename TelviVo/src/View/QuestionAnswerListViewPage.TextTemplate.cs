/*
 * Builds the row template that a question list uses for free-text questions. Each row is a grid
 * with an edit icon, a text entry, a "required" note and a list of error messages, all bound to
 * properties of the row's item. The entry's enabled state is bound to the BindingContext of
 * questionGroupList rather than to the item. Both bordered cells take their padding from
 * GetTemplateBorderPadding, so it varies by platform.
 */
using TelviVo.CustomControls;
using TelviVo.DataAccess;
using TelviVo.SQLiteAccess;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        /// <summary>
        /// The factory passed to DataTemplate runs once for each rendered item, so every row gets
        /// its own new grid and controls, and bindings resolve against that row's item.
        /// </summary>
        private DataTemplate CreateTextQuestionTemplate()
        {
            return new DataTemplate(() =>
            {
                // Three auto-height rows hold the input line, the required note and the error
                // list. The 1:9 star columns give the icon a tenth of the width and the entry the
                // rest.
                var grid = new Grid { ColumnSpacing = 0d, RowSpacing = 0d };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

                var iconBorder = new BorderedStackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = GetTemplateBorderPadding()
                };
                Grid.SetRow(iconBorder, 0);
                Grid.SetColumn(iconBorder, 0);
                iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
                iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
                iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

                var iconStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center
                };
                var editIcon = new IconLabel();
                editIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));
                editIcon.SetValue(Label.FontSizeProperty, 24d);
                iconStack.Children.Add(editIcon);
                iconBorder.Children.Add(iconStack);
                grid.Children.Add(iconBorder);

                var entryBorder = new BorderedStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = GetTemplateBorderPadding()
                };
                Grid.SetRow(entryBorder, 0);
                Grid.SetColumn(entryBorder, 1);
                entryBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
                entryBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
                entryBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

                var answerEntry = new CustomEntry();
                answerEntry.SetValue(Entry.FontSizeProperty, 16d);
                // The explicit source makes this binding skip the row item. It reads
                // EditingEnabled from questionGroupList's BindingContext, so one value enables or
                // disables the entry in every row.
                answerEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: questionGroupList));
                answerEntry.SetValue(CustomEntry.HideEntryUnderlineProperty, true);
                answerEntry.SetBinding(CustomEntry.IsValidProperty, "IsValid", BindingMode.TwoWay);
                answerEntry.SetBinding(CustomEntry.ErrorStringsProperty, "ErrorStrings");
                answerEntry.SetBinding(CustomEntry.QuestionDtoProperty, "QuestionDto");
                answerEntry.Keyboard = Keyboard.Default;
                answerEntry.SetBinding(Entry.PlaceholderProperty, "PlaceholderText");
                // TwoWay sends typed text back to the item's TextValue, so edits reach the model
                // without a handler.
                answerEntry.SetBinding(Entry.TextProperty, "TextValue", BindingMode.TwoWay);
                entryBorder.Children.Add(answerEntry);
                grid.Children.Add(entryBorder);

                var requiredLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 8d,
                    TextColor = Color.Red
                };
                Grid.SetRow(requiredLabel, 1);
                // Spanning both columns centres the note under the whole row, not only under the
                // entry.
                Grid.SetColumnSpan(requiredLabel, 2);
                requiredLabel.SetBinding(Label.TextProperty, "RequiredFieldText");
                requiredLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRequired");
                grid.Children.Add(requiredLabel);

                var errorList = new ItemsStack { Margin = new Thickness(0d, 5d, 0d, 5d) };
                Grid.SetRow(errorList, 2);
                Grid.SetColumnSpan(errorList, 2);
                errorList.SetBinding(ItemsStack.ItemsSourceProperty, "ErrorStrings");
                errorList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValid", converter: FindInvertBoolConverter()));
                errorList.SetValue(ItemsStack.ItemTemplateProperty, CreateMessageItemTemplate());
                grid.Children.Add(errorList);

                return grid;
            });
        }

        /// <summary>
        /// iOS gets 10 units of vertical padding and Android none, with 5 horizontally on both. Any
        /// other platform gets a zero Thickness.
        /// </summary>
        private static Thickness GetTemplateBorderPadding()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return new Thickness(5d, 10d, 5d, 10d);
            if (Device.RuntimePlatform == Device.Android)
                return new Thickness(5d, 0d, 5d, 0d);
            return default(Thickness);
        }
    }
}
