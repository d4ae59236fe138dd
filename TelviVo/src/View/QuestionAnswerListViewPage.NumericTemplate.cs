/*
 * Builds in code the row layout for a numeric question. It is a two-row grid: the top row pairs a
 * bordered edit-icon cell with a bordered answer cell, and the bottom row spans both columns and
 * lists validation errors. The answer cell holds an optional prefix label, a numeric entry and an
 * optional suffix label. Most properties bind by path to the row's binding context, but the
 * entry's enabled state binds through questionGroupList instead. Two helpers support the builder:
 * one picks platform-specific padding, the other resolves converters by key, checking page
 * resources before application resources.
 */
namespace TelviVo.View
{
    #region Using
    using TelviVo.CustomControls;
    using TelviVo.ViewModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml; 
    #endregion

    public partial class QuestionAnswerListViewPage : ContentPage
    {
        #region Data templates
        internal object LoadNumericAnswerTemplate()
        {
            Grid templateGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Both rows size to content, so the error row takes no height while its list is
            // hidden.
            templateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            templateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star weights 1 and 9 give the icon cell 10% of the width and the answer cell 90%.
            templateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            templateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

            // Left cell with the edit icon
            BorderedStackLayout iconBorder = new BorderedStackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = GetTemplatePadding()
            };
            Grid.SetRow(iconBorder, 0);
            Grid.SetColumn(iconBorder, 0);
            // Only the left corners are rounded here and only the right corners on answerBorder,
            // so the two adjacent cells together read as a single rounded box.
            iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

            StackLayout iconStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            IconLabel editIcon = new IconLabel();
            // Turns the icon name into an icon value through MaterialIconsConverter, the same way
            // XAML would convert the attribute string.
            editIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));
            editIcon.SetValue(Label.FontSizeProperty, 24d);
            iconStack.Children.Add(editIcon);
            iconBorder.Children.Add(iconStack);
            templateGrid.Children.Add(iconBorder);

            // Right cell with prefix, answer entry and suffix
            BorderedStackLayout answerBorder = new BorderedStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = GetTemplatePadding()
            };
            Grid.SetRow(answerBorder, 0);
            Grid.SetColumn(answerBorder, 1);
            answerBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
            answerBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
            answerBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

            Grid answerGrid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0
            };
            answerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Weights 0.04, 1 and 0.08 total 1.12, so after the two 5-unit gaps the prefix gets
            // about 3.6% of the remaining width, the entry about 89.3% and the suffix about 7.1%.
            answerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.04, GridUnitType.Star) });
            answerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            answerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) });

            StackLayout prefixStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(prefixStack, 0);
            Grid.SetColumn(prefixStack, 0);
            // Visibility is derived from Prefix through the converter registered under this key.
            // If FindConverter returns null, the binding applies the raw string with no
            // conversion.
            prefixStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Prefix", converter: FindConverter("StringIsNullOrEmptyConverter")));

            MultiLineLabel prefixLabel = new MultiLineLabel
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = 12,
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            prefixLabel.SetBinding(Label.TextProperty, "Prefix");
            // Combined with tail truncation, a long prefix is cut to one line instead of growing
            // the row.
            prefixLabel.SetValue(MultiLineLabel.LineCountProperty, 1);
            prefixStack.Children.Add(prefixLabel);
            answerGrid.Children.Add(prefixStack);

            StackLayout entryStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(entryStack, 0);
            Grid.SetColumn(entryStack, 1);

            CustomEntry answerEntry = new CustomEntry
            {
                FontSize = 16,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Answer Here"
            };
            // The source is questionGroupList, so this path is resolved on that element rather
            // than on the row item, and every row follows the same EditingEnabled flag.
            answerEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: questionGroupList));
            answerEntry.SetValue(CustomEntry.HideEntryUnderlineProperty, true);
            // TwoWay lets the validity set by the control flow back into the row's IsValid, which
            // in turn drives the error list's visibility further down.
            answerEntry.SetBinding(CustomEntry.IsValidProperty, "IsValid", BindingMode.TwoWay);
            answerEntry.SetBinding(CustomEntry.ErrorStringsProperty, "ErrorStrings");
            answerEntry.SetBinding(CustomEntry.QuestionDtoProperty, "QuestionDto");
            // TwoWay writes typed text back into TextValue. The numeric keyboard only changes the
            // on-screen keyboard; it does not restrict the bound string.
            answerEntry.SetBinding(Entry.TextProperty, "TextValue", BindingMode.TwoWay);
            entryStack.Children.Add(answerEntry);
            answerGrid.Children.Add(entryStack);

            StackLayout suffixStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            Grid.SetRow(suffixStack, 0);
            Grid.SetColumn(suffixStack, 2);
            suffixStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Suffix", converter: FindConverter("StringIsNullOrEmptyConverter")));

            MultiLineLabel suffixLabel = new MultiLineLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 12,
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            suffixLabel.SetBinding(Label.TextProperty, "Suffix");
            suffixLabel.SetValue(MultiLineLabel.LineCountProperty, 1);
            suffixStack.Children.Add(suffixLabel);
            answerGrid.Children.Add(suffixStack);

            answerBorder.Children.Add(answerGrid);
            templateGrid.Children.Add(answerBorder);

            // Validation errors below the answer
            ItemsStack errorList = new ItemsStack
            {
                Margin = new Thickness(0, 5, 0, 5)
            };
            Grid.SetRow(errorList, 1);
            // The error list spans both columns, so messages run under the icon cell as well as
            // the answer cell.
            Grid.SetColumnSpan(errorList, 2);
            errorList.SetBinding(ItemsStack.ItemsSourceProperty, "ErrorStrings");
            // Shown or hidden through the converter under this key, applied to the same IsValid
            // that the entry writes back.
            errorList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValid", converter: FindConverter("InvertBoolConverter")));
            // The item template that renders each entry of ErrorStrings comes from
            // CreateMessageItemTemplate.
            errorList.SetValue(ItemsStack.ItemTemplateProperty, CreateMessageItemTemplate());
            templateGrid.Children.Add(errorList);

            return templateGrid;
        }

        private static Thickness GetTemplatePadding()
        {
            // Called separately for each bordered cell. The result varies only by platform: iOS
            // gets vertical padding of 10, Android gets none, and any other platform gets zero on
            // all sides.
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

        private IValueConverter FindConverter(string key)
        {
            object resource;
            // Page resources are searched first, so a page entry with this key shadows an
            // application entry with the same key.
            if (this.Resources != null && this.Resources.TryGetValue(key, out resource))
            {
                // If the key is found on the page but its value is not an IValueConverter, the
                // method returns null here and does not fall back to application resources.
                return resource as IValueConverter;
            }

            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out resource))
            {
                return resource as IValueConverter;
            }

            // Reached when neither dictionary holds the key or either dictionary is null; the
            // caller's binding then has no converter.
            return null;
        }
        #endregion
    }
}
