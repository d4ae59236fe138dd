/*
 * Builds, in code, the answer row used for numeric questions on this page. The row is an edit icon
 * cell beside a bordered numeric entry with optional prefix and suffix labels, and a list of error
 * messages below it. Every binding except one resolves against the row's own binding context
 * (Prefix, Suffix, TextValue, IsValid, ErrorStrings, QuestionDto, CornerRadius). The entry's
 * enabled state instead reads EditingEnabled from questionContainer's binding context. Converters
 * and styles are fetched by key through FindResource, which checks the page's resources before the
 * application's.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        /// <summary>
        /// Returns a two-row grid. Row 0 splits its width 1:9 between the icon and the answer, so a
        /// 300-unit row gives 30 and 270. Row 1 holds the error list across both columns.
        /// </summary>
        private Grid CreateNumericAnswerView()
        {
            var container = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) }
                }
            };

            var editIcon = new IconLabel();
            // The glyph is set by converting the icon name with MaterialIconsConverter, not by
            // assigning text.
            editIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));
            editIcon.FontSize = 24;

            var iconLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Children = { editIcon }
            };

            var iconBorder = new BorderedStackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = GetPlatformPadding(),
                Children = { iconLayout }
            };
            // Only the left corners take CornerRadius, and the answer border takes only the right
            // ones, so the two borders read as one rounded box.
            iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
            iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
            Grid.SetRow(iconBorder, 0);
            Grid.SetColumn(iconBorder, 0);
            container.Children.Add(iconBorder);

            // The 0.04*, 1* and 0.08* columns share the width left after the two 5-unit gaps. With
            // 112 units left they get 4, 100 and 8.
            var answerGrid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.04, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) }
                }
            };

            var prefixLabel = new MultiLineLabel
            {
                HorizontalOptions = LayoutOptions.End,
                FontSize = 12,
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            prefixLabel.SetBinding(Label.TextProperty, "Prefix");
            // One line plus tail truncation keeps a long prefix from growing the row's height.
            prefixLabel.SetValue(MultiLineLabel.LineCountProperty, 1);

            var prefixLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { prefixLabel }
            };
            // The prefix column's visibility follows Prefix through the
            // StringIsNullOrEmptyConverter resource. If that key is missing, FindResource returns
            // null and the binding has no converter.
            prefixLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Prefix", converter: (IValueConverter)FindResource("StringIsNullOrEmptyConverter")));
            Grid.SetRow(prefixLayout, 0);
            Grid.SetColumn(prefixLayout, 0);
            answerGrid.Children.Add(prefixLayout);

            var answerEntry = new CustomEntry
            {
                FontSize = 16,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Answer Here"
            };
            // This binding uses questionContainer as its source, not the row's context, so one
            // EditingEnabled value controls every answer entry under that container.
            answerEntry.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("BindingContext.EditingEnabled", source: questionContainer));
            answerEntry.SetValue(CustomEntry.HideEntryUnderlineProperty, true);
            // The two-way IsValid binding writes the entry's validation result back to the row's
            // context. That value also drives the error list's visibility.
            answerEntry.SetBinding(CustomEntry.IsValidProperty, "IsValid", BindingMode.TwoWay);
            answerEntry.SetBinding(CustomEntry.ErrorStringsProperty, "ErrorStrings");
            answerEntry.SetBinding(CustomEntry.QuestionDtoProperty, "QuestionDto");
            // TextValue is two-way, so typed digits go to the row's context and context changes
            // show up in the field.
            answerEntry.SetBinding(Entry.TextProperty, "TextValue", BindingMode.TwoWay);

            var entryLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { answerEntry }
            };
            Grid.SetRow(entryLayout, 0);
            Grid.SetColumn(entryLayout, 1);
            answerGrid.Children.Add(entryLayout);

            var suffixLabel = new MultiLineLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 12,
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            suffixLabel.SetBinding(Label.TextProperty, "Suffix");
            suffixLabel.SetValue(MultiLineLabel.LineCountProperty, 1);

            // The suffix column is held to a 20-unit width request, inside its 0.08* column.
            var suffixLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                Children = { suffixLabel }
            };
            suffixLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Suffix", converter: (IValueConverter)FindResource("StringIsNullOrEmptyConverter")));
            Grid.SetRow(suffixLayout, 0);
            Grid.SetColumn(suffixLayout, 2);
            answerGrid.Children.Add(suffixLayout);

            var answerBorder = new BorderedStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = GetPlatformPadding(),
                Children = { answerGrid }
            };
            // Only the right corners take the radius, matching the icon border's left corners.
            answerBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
            answerBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
            answerBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
            Grid.SetRow(answerBorder, 0);
            Grid.SetColumn(answerBorder, 1);
            container.Children.Add(answerBorder);

            // The error list reads the same ErrorStrings the entry is bound to, so both refer to
            // one collection.
            var errorList = new ItemsStack
            {
                Margin = new Thickness(0, 5, 0, 5)
            };
            Grid.SetRow(errorList, 1);
            Grid.SetColumnSpan(errorList, 2);
            errorList.SetBinding(ItemsStack.ItemsSourceProperty, "ErrorStrings");
            // The list's visibility comes from IsValid through the InvertBoolConverter resource.
            errorList.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsValid", converter: (IValueConverter)FindResource("InvertBoolConverter")));
            // Each error item is rendered by CreateErrorMessageView.
            errorList.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(CreateErrorMessageView));
            container.Children.Add(errorList);

            return container;
        }

        /// <summary>
        /// Returns object to fit DataTemplate's factory, which calls it once per error item. The
        /// "." path binds the label text to the item itself, the error string.
        /// </summary>
        private object CreateErrorMessageView()
        {
            var errorLabel = new MultiLineLabel
            {
                Style = (Style)FindResource("SolutionValidationErrorMessageStyle"),
                FontSize = 12
            };
            errorLabel.SetBinding(Label.TextProperty, ".");
            return errorLabel;
        }

        /// <summary>
        /// Both borders share this padding, so their heights stay in step. iOS gets 10 units top
        /// and bottom plus 5 at the sides, Android only the 5-unit sides, and any other platform
        /// zero.
        /// </summary>
        private static Thickness GetPlatformPadding()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return new Thickness(5, 10, 5, 10);
                case Device.Android:
                    return new Thickness(5, 0, 5, 0);
                default:
                    return default(Thickness);
            }
        }

        /// <summary>
        /// The page's resources are checked first, so a key there hides the same key in the
        /// application. The method returns null when neither dictionary exists or holds the key.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
