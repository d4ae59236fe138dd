/*
 * Builds the list cell for a phone-number question, plus two helpers that cell uses. The
 * DataTemplate lays out a grid with three auto-height rows and two columns. Row 0 holds an edit
 * icon beside a telephone-keyboard entry, each in a gray border. Row 1 holds a red required-field
 * label. Row 2 holds the item's error strings, shown only while IsValid is false. Every binding
 * resolves against the question item, except the entry's IsEnabled binding, which reads from
 * questionGroupList.
 */
using Xamarin.Forms;
using TelviVo.DataModel;
using TelviVo.CustomControls;
using TelviVo.AttachedProperties;
using Xamarin.Essentials;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {      
        private DataTemplate CreatePhoneNumberQuestionTemplate()
        {
            // The factory runs once per realized cell, so each cell gets its own controls;
            // questionGroupList is read when the factory runs, not when the template is created.
            return new DataTemplate(() =>
            {
                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The 1* and 9* columns split the width one to nine, so a 300-unit cell gives the
                // icon 30 units and the entry 270.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

                var iconBorder = new BorderedStackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = AnswerCellPadding()
                };
                Grid.SetRow(iconBorder, 0);
                Grid.SetColumn(iconBorder, 0);
                // Only the icon's left corners and the entry's right corners are rounded, so the
                // two borders together form one rounded box.
                iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
                iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
                iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

                var iconStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center
                };
                var editIcon = new IconLabel { FontSize = 24 };
                editIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));
                iconStack.Children.Add(editIcon);
                iconBorder.Children.Add(iconStack);
                grid.Children.Add(iconBorder);

                var entryBorder = new BorderedStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = AnswerCellPadding()
                };
                Grid.SetRow(entryBorder, 0);
                Grid.SetColumn(entryBorder, 1);
                entryBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
                entryBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
                entryBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

                var answerEntry = new CustomEntry
                {
                    FontSize = 16,
                    Keyboard = Keyboard.Telephone,
                    Placeholder = "Answer Here"
                };
                // The binding source is questionGroupList, so the entry is enabled by the list's
                // EditingEnabled value rather than by anything on the question item.
                answerEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: questionGroupList));
                answerEntry.SetValue(CustomEntry.HideEntryUnderlineProperty, true);
                // TwoWay lets the entry write its validity back to the item, and that item value
                // in turn drives the error list's visibility in row 2.
                answerEntry.SetBinding(CustomEntry.IsValidProperty, new Binding("IsValid", BindingMode.TwoWay));
                answerEntry.SetBinding(CustomEntry.ErrorStringsProperty, new Binding("ErrorStrings"));
                answerEntry.SetBinding(CustomEntry.QuestionDtoProperty, new Binding("QuestionDto"));
                // TwoWay stores the typed text in the item's PhoneNumberText property.
                answerEntry.SetBinding(Entry.TextProperty, new Binding("PhoneNumberText", BindingMode.TwoWay));
                answerEntry.Behaviors.Add(new PhoneNumberBehavior());
                entryBorder.Children.Add(answerEntry);
                grid.Children.Add(entryBorder);

                var requiredLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 8,
                    TextColor = Color.Red
                };
                Grid.SetRow(requiredLabel, 1);
                // Spanning both columns lets the centred label sit under the whole cell rather
                // than under the entry only.
                Grid.SetColumnSpan(requiredLabel, 2);
                requiredLabel.SetBinding(Label.TextProperty, new Binding("RequiredFieldText"));
                requiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRequired"));
                grid.Children.Add(requiredLabel);

                var errorList = new ItemsStack
                {
                    Margin = new Thickness(0, 5, 0, 5)
                };
                Grid.SetRow(errorList, 2);
                Grid.SetColumnSpan(errorList, 2);
                errorList.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("ErrorStrings"));
                // The inverted IsValid value shows errors only while the answer is invalid; if no
                // converter is found, the helper returns null and IsValid is used unconverted.
                errorList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValid", converter: FindInvertBoolConverter()));
                errorList.SetValue(ItemsStack.ItemTemplateProperty, CreateMessageItemTemplate());
                grid.Children.Add(errorList);

                return grid;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first and falls back to the application's resources,
        /// returning null when neither holds an IValueConverter under that key.
        /// </summary>
        private IValueConverter FindInvertBoolConverter()
        {
            object converter;
            if (Resources == null || !Resources.TryGetValue("InvertBoolConverter", out converter))
            {
                Xamarin.Forms.Application.Current.Resources.TryGetValue("InvertBoolConverter", out converter);
            }
            return converter as IValueConverter;
        }

        private static Thickness AnswerCellPadding()
        {
            // Padding differs by platform: iOS gets 5 horizontal and 10 vertical, Android 5
            // horizontal only, and all other platforms get zero.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return new Thickness(5, 10, 5, 10);
                case Device.Android:
                    return new Thickness(5, 0, 5, 0);
                default:
                    return new Thickness();
            }
        }
    }
}
