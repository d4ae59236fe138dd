/*
 * Builds the data template for a free-text answer row: a two-row grid whose first row pairs an
 * edit icon cell with a multi-line editor, and whose second row lists validation messages. Most
 * bindings resolve against the row's item, reading CornerRadius, ErrorStrings and QuestionDto and
 * writing back TextValue and IsValid. The editor's enabled state is the exception and comes from
 * questionContainer instead. The error list shows or hides on IsValid through a converter looked
 * up in resources, and both bordered cells share the platform padding from CreateCellPadding.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel.ValueConverters;
using System.ComponentModel;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private DataTemplate CreateTextAnswerTemplate()
        {
            // The factory runs for each item the template renders, so every row gets its own
            // controls and its BindingContext becomes that item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Star widths split the row 1 to 9: with zero spacing, a row 400 units wide gives
                // the icon 40 and the editor 360.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

                // Left cell: edit icon
                var iconContainer = new BorderedStackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(iconContainer, 0);
                Grid.SetColumn(iconContainer, 0);
                // Only the left corners are rounded here and only the right corners on the editor
                // cell, so the two bordered cells read as one rounded box.
                iconContainer.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
                iconContainer.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
                iconContainer.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
                iconContainer.Padding = CreateCellPadding();

                var iconStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center
                };

                var editIcon = new IconLabel();
                editIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));
                editIcon.FontSize = 24;

                iconStack.Children.Add(editIcon);
                iconContainer.Children.Add(iconStack);
                grid.Children.Add(iconContainer);

                // Right cell: answer editor
                var editorContainer = new BorderedStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(editorContainer, 0);
                Grid.SetColumn(editorContainer, 1);
                editorContainer.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
                editorContainer.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
                editorContainer.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);
                editorContainer.Padding = CreateCellPadding();

                var answerEditor = new CustomEditor
                {
                    HeightRequest = 100,
                    FontSize = 16
                };
                answerEditor.SetValue(CustomEditor.HideEntryUnderlineProperty, true);
                // Editing is switched for all rows together from questionContainer's own
                // BindingContext rather than from the row item.
                answerEditor.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: questionContainer));
                // Two-way, so validity set by the editor flows back to the item, which also drives
                // the error list below.
                answerEditor.SetBinding(CustomEditor.IsValidProperty, new Binding("IsValid", BindingMode.TwoWay));
                answerEditor.SetBinding(CustomEditor.ErrorStringsProperty, new Binding("ErrorStrings"));
                answerEditor.SetBinding(CustomEditor.QuestionDtoProperty, new Binding("QuestionDto"));
                answerEditor.Keyboard = Keyboard.Text;
                answerEditor.SetValue(CustomEditor.PlaceholderProperty, "Answer Here");
                answerEditor.SetBinding(Editor.TextProperty, new Binding("TextValue", BindingMode.TwoWay));

                editorContainer.Children.Add(answerEditor);
                grid.Children.Add(editorContainer);

                // Second row: validation messages
                var errorList = new ItemsStack
                {
                    Margin = new Thickness(0, 5, 0, 5)
                };
                Grid.SetRow(errorList, 1);
                // Spanning both columns lets messages run under the icon and the editor.
                Grid.SetColumnSpan(errorList, 2);
                errorList.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("ErrorStrings"));

                object invertBoolConverter;
                // The page's own resources are searched first; the application's are tried only
                // when the page lacks the key and an application exists.
                if (!Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter) && Application.Current != null)
                    Application.Current.Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter);
                // Through the inverting converter, the list shows when IsValid is false and hides
                // when it is true.
                errorList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValid", converter: (IValueConverter)invertBoolConverter));
                errorList.SetValue(ItemsStack.ItemTemplateProperty, CreateErrorStringTemplate());

                grid.Children.Add(errorList);

                return grid;
            });
        }

        /// <summary>
        /// The implicit conversion from OnPlatform picks the value for the running platform: iOS
        /// gets 10 units above and below, Android none.
        /// </summary>
        private static Thickness CreateCellPadding()
        {
            return new OnPlatform<Thickness>
            {
                iOS = new Thickness(5, 10, 5, 10),
                Android = new Thickness(5, 0, 5, 0)
            };
        }
    }
}
