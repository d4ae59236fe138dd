/*
 * Builds, in code, the three views a list question can use: a drop-down picker, a radio list and a
 * checkbox-style selectable list. Each view binds its items to DisplayListValues on the current
 * binding context. The picker and the radio rows show each value's text through the
 * ValueListValue.Value path. The picker writes its choice to SelectedDropDownListValue, while the
 * two item stacks bind SelectedListValue two-way.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.ViewModel.Interfaces;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        // Drop-down picker for list questions; enabled only while the question group allows editing.
        private Xamarin.Forms.View CreateDropDownListView()
        {
            var picker = new BindablePicker();
            picker.SetValue(BindablePicker.LineCountProperty, 5);
            picker.SetValue(BindablePicker.LineBreakModeProperty, LineBreakMode.WordWrap);
            // The source is questionGroupList, so EditingEnabled is read from that element's
            // binding context rather than from the question bound to the picker itself.
            picker.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: questionGroupList));
            picker.SetBinding(BindablePicker.ItemsSourceProperty, new Binding("DisplayListValues"));
            // DisplayProperty is set as a path string, not a binding: it names the member of each
            // item whose text the picker shows.
            picker.SetValue(BindablePicker.DisplayPropertyProperty, "ValueListValue.Value");
            picker.SetBinding(BindablePicker.SelectedItemProperty, new Binding("SelectedDropDownListValue"));
            return picker;
        }

        // Radio-style list of values for list questions.
        private Xamarin.Forms.View CreateRadioListView()
        {
            var itemsStack = new ItemsStack();
            itemsStack.SetBinding(ItemsStack.SelectedItemProperty, new Binding("SelectedListValue", BindingMode.TwoWay));
            itemsStack.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("DisplayListValues"));
            // The method group is passed as a factory, so each item gets its own row view and its
            // own trigger instance.
            itemsStack.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(CreateRadioListItemView));
            return itemsStack;
        }

        private Xamarin.Forms.View CreateRadioListItemView()
        {
            var container = new StackLayout();
            // Rows are separated only by vertical padding, 10 above and 10 below.
            container.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0d, 10d, 0d, 10d));
            container.SetValue(StackLayout.SpacingProperty, 0d);
            container.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.Fill);
            container.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);

            var grid = new Grid();
            grid.SetValue(Grid.ColumnSpacingProperty, 10d);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths split the remaining width 2:8, so on a 300-wide row with 10 column
            // spacing the icon column gets 58 and the label column 232.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });

            var icon = new IconLabel();
            icon.SetValue(Grid.RowProperty, 0);
            icon.SetValue(Grid.ColumnProperty, 0);
            // The unchecked icon is the default, and the trigger below replaces it only while the
            // item is selected.
            icon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_radio_button_unchecked"));
            icon.SetValue(Label.FontSizeProperty, 20d);
            icon.SetValue(Label.TextColorProperty, Color.Gray);
            icon.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.Center);
            icon.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.Center);

            // The trigger compares the item's IsSelected to "true" and, while they match, applies
            // the checked icon; when they stop matching the setter is undone and the unchecked
            // icon returns.
            var selectedTrigger = new DataTrigger(typeof(IconLabel))
            {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = IconLabel.IconProperty,
                Value = new MaterialIconsConverter().ConvertFromInvariantString("ic_radio_button_checked")
            });
            icon.Triggers.Add(selectedTrigger);
            grid.Children.Add(icon);

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, new Binding("ValueListValue.Value"));
            valueLabel.SetValue(Label.FontSizeProperty, 14d);
            valueLabel.SetValue(Grid.RowProperty, 0);
            valueLabel.SetValue(Grid.ColumnProperty, 1);
            valueLabel.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
            valueLabel.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.Center);
            grid.Children.Add(valueLabel);

            container.Children.Add(grid);
            return container;
        }

        private Xamarin.Forms.View CreateSelectableListView()
        {
            var itemsStack = new ItemsStack();
            itemsStack.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("DisplayListValues"));
            itemsStack.SetBinding(ItemsStack.SelectedItemProperty, new Binding("SelectedListValue", BindingMode.TwoWay));
            // Unlike the radio list, rows come from a template loaded by a new
            // CheckboxItemTemplate instance, while selection still flows through SelectedListValue
            // two-way.
            itemsStack.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(new MultiSelectCheckboxesTemplate.CheckboxItemTemplate().LoadDataTemplate));
            return itemsStack;
        }
    }
}
