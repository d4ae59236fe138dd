/*
 * Builds the view for one answer in a multi-select list: a padded vertical stack holding a
 * one-row, two-column grid, with a checkbox icon on the left and the answer text on the right. The
 * icon starts as an empty outline box. A data trigger on the item's IsSelected value swaps it for
 * a checked box, so the selection state is shown by binding alone. The answer text binds to
 * ValueListValue.Value on the item's binding context.
 */
#pragma warning disable
namespace TelviVo.View
{
	public partial class QuestionAnswerListViewPage : global::Xamarin.Forms.ContentPage
	{
		private sealed partial class MultiSelectCheckboxesTemplate
		{
			internal sealed partial class CheckboxItemTemplate
			{
				/// <summary>
				/// Builds a fresh view tree on every call and returns it as object; nothing is
				/// cached, so each list cell gets its own controls.
				/// </summary>
				internal object LoadDataTemplate() {
					var answerLayout = new global::Xamarin.Forms.StackLayout();
					// Padding of 10 above and below separates the rows, and zero horizontal
					// padding lets the grid span the full cell width.
					answerLayout.Padding = new global::Xamarin.Forms.Thickness(0, 10, 0, 10);
					answerLayout.Spacing = 0;
					answerLayout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill;
					answerLayout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
					var answerGrid = new global::Xamarin.Forms.Grid();
					answerGrid.ColumnSpacing = 10;
					var row = new global::Xamarin.Forms.RowDefinition();
					// Auto makes the single row as tall as its tallest child.
					row.Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto");
					answerGrid.RowDefinitions.Add(row);
					var iconColumn = new global::Xamarin.Forms.ColumnDefinition();
					// The star widths split the width left after the 10-unit column spacing in a
					// 2:8 ratio. For example, 310 units wide leaves 300, giving 60 to the icon and
					// 240 to the text.
					iconColumn.Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2*");
					answerGrid.ColumnDefinitions.Add(iconColumn);
					var textColumn = new global::Xamarin.Forms.ColumnDefinition();
					textColumn.Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("8*");
					answerGrid.ColumnDefinitions.Add(textColumn);
					var checkIcon = new global::TelviVo.CustomControls.IconLabel();
					// Both children sit in row 0; column 0 here and column 1 for the label place
					// them side by side.
					checkIcon.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
					checkIcon.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
					checkIcon.SetValue(global::TelviVo.CustomControls.IconLabel.IconProperty, new global::TelviVo.CustomControls.MaterialIconsConverter().ConvertFromInvariantString("ic_check_box_outline_blank"));
					checkIcon.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, 20d);
					checkIcon.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Gray);
					checkIcon.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
					checkIcon.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
					// While the condition holds, the setter replaces the icon; when it stops
					// holding, the setter is undone and the outline icon set above returns.
					var selectedTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::TelviVo.CustomControls.IconLabel));
					selectedTrigger.Binding = new global::Xamarin.Forms.Binding("IsSelected");
					selectedTrigger.Value = "true";
					var selectedSetter = new global::Xamarin.Forms.Setter();
					selectedSetter.Property = global::TelviVo.CustomControls.IconLabel.IconProperty;
					selectedSetter.Value = new global::TelviVo.CustomControls.MaterialIconsConverter().ConvertFromInvariantString("ic_check_box");
					selectedTrigger.Setters.Add(selectedSetter);
					checkIcon.Triggers.Add(selectedTrigger);
					((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.View>)answerGrid.Children).Add(checkIcon);
					var answerLabel = new global::Xamarin.Forms.Label();
					// The path is resolved against each item's binding context, so every cell
					// shows its own answer value.
					answerLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("ValueListValue.Value"));
					answerLabel.FontSize = 14;
					answerLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
					answerLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
					answerLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
					answerLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
					((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.View>)answerGrid.Children).Add(answerLabel);
					((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.View>)answerLayout.Children).Add(answerGrid);
					return answerLayout;
				}
			}
		}
		private sealed partial class TemplateScope
		{
			internal object[] parentValues;
			internal global::TelviVo.View.QuestionAnswerListViewPage root;
		}
	}
}
