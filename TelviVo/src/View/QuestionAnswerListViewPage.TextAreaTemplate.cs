/*
 * Builds, in code, the list item layout for a free-text question. It is a three-row, two-column
 * grid: the first row pairs a bordered edit icon cell with a bordered answer editor, the second
 * row shows a required-field marker across both columns, and the third row lists validation
 * errors. Bindings without an explicit source resolve against the item's binding context, so the
 * item supplies CornerRadius, IsValid, ErrorStrings, QuestionDto, TextValue, RequiredFieldText and
 * IsRequired. Only the editor's enabled state reads from questionGroupList instead. Both bordered
 * cells take their platform padding from GetCellPadding.
 */
using System.ComponentModel;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using TelviVo.CustomControls;
using TelviVo.Model;
using TelviVo.ViewModel;
using TelviVo.ViewModel.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	public partial class QuestionAnswerListViewPage : ContentPage
	{
        // Item template for a free-text question: edit icon, answer editor,
        // required-field marker and the list of validation errors.
        private object LoadTextQuestionTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0d,
                RowSpacing = 0d
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths 1 and 9 split the row 10% to 90%; for example, on a 400-unit-wide item
            // the icon cell gets 40 units and the editor cell gets 360.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

            var iconBorder = new BorderedStackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = GetCellPadding()
            };
            Grid.SetRow(iconBorder, 0);
            Grid.SetColumn(iconBorder, 0);
            iconBorder.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
            iconBorder.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
            iconBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

            var iconStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };

            var editIcon = new IconLabel();
            // The icon name is passed through MaterialIconsConverter, the same string-to-icon
            // conversion that a XAML attribute value would receive.
            editIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));
            editIcon.SetValue(Label.FontSizeProperty, 24d);

            iconStack.Children.Add(editIcon);
            iconBorder.Children.Add(iconStack);
            grid.Children.Add(iconBorder);

            var editorBorder = new BorderedStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = GetCellPadding()
            };
            Grid.SetRow(editorBorder, 0);
            Grid.SetColumn(editorBorder, 1);
            editorBorder.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
            editorBorder.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
            editorBorder.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

            var answerEditor = new CustomEditor();
            answerEditor.SetValue(VisualElement.HeightRequestProperty, 100d);
            answerEditor.SetValue(Editor.FontSizeProperty, 16d);
            answerEditor.SetValue(CustomEditor.HideEntryUnderlineProperty, true);
            // The source is questionGroupList rather than the item, so the path starts with
            // BindingContext to reach the page-level EditingEnabled flag; every editor built from
            // this template is enabled or disabled together.
            answerEditor.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("BindingContext.EditingEnabled", source: questionGroupList));
            answerEditor.SetBinding(CustomEditor.IsValidProperty, new Binding("IsValid", BindingMode.TwoWay));
            answerEditor.SetBinding(CustomEditor.ErrorStringsProperty, new Binding("ErrorStrings"));
            answerEditor.SetBinding(CustomEditor.QuestionDtoProperty, new Binding("QuestionDto"));
            answerEditor.SetValue(InputView.KeyboardProperty, Keyboard.Text);
            answerEditor.SetValue(CustomEditor.PlaceholderProperty, "Answer Here");
            // TwoWay mode writes typed text back into the item's TextValue as well as displaying
            // it.
            answerEditor.SetBinding(Editor.TextProperty, new Binding("TextValue", BindingMode.TwoWay));

            editorBorder.Children.Add(answerEditor);
            grid.Children.Add(editorBorder);

            var requiredLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 8d,
                TextColor = Color.Red
            };
            Grid.SetRow(requiredLabel, 1);
            Grid.SetColumnSpan(requiredLabel, 2);
            requiredLabel.SetBinding(Label.TextProperty, new Binding("RequiredFieldText"));
            requiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRequired"));
            grid.Children.Add(requiredLabel);

            var errorList = new ItemsStack
            {
                Margin = new Thickness(0d, 5d, 0d, 5d)
            };
            Grid.SetRow(errorList, 2);
            Grid.SetColumnSpan(errorList, 2);
            errorList.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("ErrorStrings"));
            // InvertBoolConverter is looked up by key through FindConverter, so the error list is
            // visible only while IsValid is false.
            errorList.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsValid", converter: FindConverter("InvertBoolConverter")));
            errorList.SetValue(ItemsStack.ItemTemplateProperty, CreateMessageItemTemplate());
            grid.Children.Add(errorList);

            return grid;
        }

        private static Thickness GetCellPadding()
        {
            // iOS gets 5 units of horizontal and 10 of vertical padding, Android gets 5 units
            // horizontally and none vertically, and any other platform gets no padding.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return new Thickness(5d, 10d, 5d, 10d);
                case Device.Android:
                    return new Thickness(5d, 0d, 5d, 0d);
                default:
                    return new Thickness(0d);
            }
        }

    }
}
