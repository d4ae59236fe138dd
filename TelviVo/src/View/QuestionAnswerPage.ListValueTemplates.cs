/*
 * Builds the views for list-valued questions in code: a picker for drop-down lists, and scrollable
 * ItemsStack lists for radio and selection lists. Each view binds to the question's
 * DisplayListValues and its selected-value property, while its enabled state comes from
 * EditingEnabled on the BindingContext of the page's questionContainer. Each template object needs
 * its root page assigned before its LoadDataTemplate runs.
 */
using TelviVo.CustomControls;
using TelviVo.DataModel;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	public partial class QuestionAnswerPage : ContentPage
	{
		private sealed class DropDownListTemplate
		{
			/// <summary>
			/// Must point to the owning page before LoadDataTemplate is called, because the
			/// IsEnabled binding reads root.questionContainer right away.
			/// </summary>
			internal QuestionAnswerPage root;

			internal object LoadDataTemplate()
			{
				var picker = new BindablePicker();
				// Long option texts wrap onto up to five lines instead of being cut off.
				picker.SetValue(BindablePicker.LineCountProperty, 5);
				picker.SetValue(BindablePicker.LineBreakModeProperty, LineBreakMode.WordWrap);
				picker.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: root.questionContainer));
				picker.SetBinding(BindablePicker.ItemsSourceProperty, new Binding("DisplayListValues"));
				// Each item's shown text is read through the nested path ValueListValue.Value, not
				// from the item itself.
				picker.SetValue(BindablePicker.DisplayPropertyProperty, "ValueListValue.Value");
				picker.SetBinding(BindablePicker.SelectedItemProperty, new Binding("SelectedDropDownListValue"));

				var layout = new StackLayout();
				layout.Children.Add(picker);
				return layout;
			}
		}

		private sealed class RadioListTemplate
		{
			internal QuestionAnswerPage root;

			internal object LoadDataTemplate()
			{
				// Items come from DisplayListValues, and the chosen one is written back to
				// SelectedListValue in both directions.
				var itemsStack = new ItemsStack();
				itemsStack.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("DisplayListValues"));
				// Like the drop-down and selection lists, EditingEnabled is read through
				// questionContainer, since the question itself has no such property.
				itemsStack.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: root.questionContainer));
				itemsStack.SetBinding(ItemsStack.SelectedItemProperty, new Binding("SelectedListValue", BindingMode.TwoWay));
				itemsStack.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);

				var itemTemplate = new RadioListItemTemplate();
				// The DataTemplate holds the LoadDataTemplate delegate, so a new row view is built
				// for each list value.
				itemsStack.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(itemTemplate.LoadDataTemplate));

				// The ScrollView lets lists longer than the screen scroll.
				return new ScrollView { Content = itemsStack };
			}

			internal sealed class RadioListItemTemplate
			{
				internal object LoadDataTemplate()
				{
					var icon = new IconLabel();
					Grid.SetRow(icon, 0);
					Grid.SetColumn(icon, 0);
					icon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_radio_button_unchecked"));
					icon.SetValue(Label.FontSizeProperty, 20d);
					icon.SetValue(Label.TextColorProperty, Color.Gray);
					icon.HorizontalOptions = LayoutOptions.Center;
					icon.VerticalOptions = LayoutOptions.Center;

					// When the row's IsSelected matches, the setter swaps in the checked icon.
					// When it stops matching, the trigger restores the unchecked icon set above.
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

					var valueLabel = new Label();
					valueLabel.SetBinding(Label.TextProperty, new Binding("ValueListValue.Value"));
					valueLabel.FontSize = 14d;
					Grid.SetRow(valueLabel, 0);
					Grid.SetColumn(valueLabel, 1);
					valueLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
					valueLabel.VerticalOptions = LayoutOptions.Center;

					var grid = new Grid { ColumnSpacing = 10d };
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
					// Star widths 2 and 8 split the row about 20/80 after the 10-unit column
					// spacing, so a 310-wide row gives the icon 60 and the label 240.
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
					grid.Children.Add(icon);
					grid.Children.Add(valueLabel);

					// Ten units of top and bottom padding give each option a taller touch area.
					var layout = new StackLayout
					{
						Padding = new Thickness(0d, 10d, 0d, 10d),
						Spacing = 0d,
						VerticalOptions = LayoutOptions.Fill,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					layout.Children.Add(grid);
					return layout;
				}
			}
		}

		private sealed partial class SelectionListTemplate
		{
			internal QuestionAnswerPage root;

			internal object LoadDataTemplate()
			{
				var itemsStack = new ItemsStack();
				itemsStack.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: root.questionContainer));
				itemsStack.SetBinding(ItemsStack.SelectedItemProperty, new Binding("SelectedListValue", BindingMode.TwoWay));
				itemsStack.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("DisplayListValues"));
				itemsStack.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);

				// Unlike the radio list, the item template comes from
				// CreateMultiChoiceOptionTemplate rather than a nested template object.
				itemsStack.SetValue(ItemsStack.ItemTemplateProperty, CreateMultiChoiceOptionTemplate());

				return new ScrollView { Content = itemsStack };
			}

			internal sealed partial class SelectionListItemTemplate
			{
				internal QuestionAnswerPage root;
			}
		}
	}
}
