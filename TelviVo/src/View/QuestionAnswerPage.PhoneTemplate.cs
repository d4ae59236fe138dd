/*
 * Builds the item template for a phone-number question. It is a grid with an edit icon cell and a
 * text entry cell on the first row, and an error list spanning both columns on the second row. The
 * two cells bind their corner radii to the item's CornerRadius, and their padding comes from a
 * platform-dependent helper. The entry writes its text and validity back to the item, and the
 * error list reads that validity to decide whether to show.
 */
using TelviVo.AttachedProperties;
using TelviVo.CustomControls;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private DataTemplate CreatePhoneNumberQuestionTemplate()
        {
            // The factory runs once for each realized item, so every question gets its own set of
            // controls and bindings.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star widths of 1 and 9 give the icon a tenth of the row; a 300-unit row splits
                // into 30 and 270.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

                var iconBorder = new BorderedStackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(iconBorder, 0);
                Grid.SetColumn(iconBorder, 0);
                // Only the left corners are rounded here and only the right corners on the entry
                // cell, so the two bordered cells read as one rounded box.
                iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
                iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
                iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
                iconBorder.Padding = GetCellPadding();

                var iconStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center
                };

                var iconLabel = new IconLabel();
                iconLabel.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));
                iconLabel.FontSize = 24;

                iconStack.Children.Add(iconLabel);
                iconBorder.Children.Add(iconStack);
                grid.Children.Add(iconBorder);

                var entryBorder = new BorderedStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(entryBorder, 0);
                Grid.SetColumn(entryBorder, 1);
                entryBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
                entryBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");
                entryBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
                entryBorder.Padding = GetCellPadding();

                var entry = new CustomEntry();
                entry.FontSize = 16;
                // Setting the source makes this path resolve against questionContainer's binding
                // context instead of the question item, so every entry follows that single
                // EditingEnabled value.
                entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: questionContainer));
                entry.SetValue(CustomEntry.HideEntryUnderlineProperty, true);
                // Two-way, so validity decided by the control flows back to the item, where the
                // error list's visibility binding reads it.
                entry.SetBinding(CustomEntry.IsValidProperty, "IsValid", BindingMode.TwoWay);
                entry.SetBinding(CustomEntry.ErrorStringsProperty, "ErrorStrings");
                entry.SetBinding(CustomEntry.QuestionDtoProperty, "QuestionDto");
                entry.Placeholder = "Answer Here";
                entry.SetBinding(Entry.TextProperty, "PhoneNumberText", BindingMode.TwoWay);
                entry.Keyboard = Keyboard.Telephone;
                entry.Behaviors.Add(new PhoneNumberBehavior());

                entryBorder.Children.Add(entry);
                grid.Children.Add(entryBorder);

                var errorList = new ItemsStack
                {
                    Margin = new Thickness(0, 5, 0, 5)
                };
                Grid.SetRow(errorList, 1);
                Grid.SetColumnSpan(errorList, 2);
                errorList.SetBinding(ItemsStack.ItemsSourceProperty, "ErrorStrings");

                object invertBoolConverter;
                // The converter is looked up on each template instantiation, first in this page's
                // resources and then in the application's resources.
                if (!Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter))
                {
                    Application.Current.Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter);
                }
                // The inverted binding shows the error list only while IsValid is false.
                errorList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValid", converter: (IValueConverter)invertBoolConverter));
                errorList.SetValue(ItemsStack.ItemTemplateProperty, CreateErrorStringTemplate());

                grid.Children.Add(errorList);
                return grid;
            });
        }

        /// <summary>
        /// On iOS, cells get 5 units of horizontal and 10 of vertical padding. On Android they get
        /// 5 horizontal and no vertical padding. Any other platform gets zero on every side.
        /// </summary>
        private static Thickness GetCellPadding()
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
    }
}
