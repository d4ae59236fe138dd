/*
 * Builds in code the view tree for one work-order entry: a grid with a vertical stack holding a
 * tappable green bordered badge above a work-order number row. Most properties bind to the entry's
 * own binding context. The badge row's visibility binds through the page's "questionContainer"
 * element instead, so editing state comes from the page.
 */
using TelviVo.AttachedProperties;
using TelviVo.CustomControls;
using TelviVo.Model;
using TelviVo.ViewModel;
using TelviVo.ViewModel.ValueConverters;
using TelviVo.DataModel.Enum;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
	public partial class QuestionAnswerPage : ContentPage
	{

		/// <summary>
		/// Each call creates a new, unshared set of views. The returned grid has one star-sized row
		/// and column, so its single child fills it.
		/// </summary>
		private object LoadDataTemplate()
		{
			Grid _myContainer = new Grid()
			{

			};
			_myContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			_myContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			var _outerStackLayout = new StackLayout
			{
				Margin = new Thickness(0, 0, 0, 30),
			};
			Grid.SetRow(_outerStackLayout, 0);
			Grid.SetColumn(_outerStackLayout, 0);

			var _stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			var questionContainer = this.FindByName<Element>("questionContainer");
			// Binding to questionContainer's BindingContext lets every entry follow one page-level
			// EditingEnabled flag rather than a per-entry value.
			_stackLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.EditingEnabled", source: questionContainer));

			var _border = new BorderedStackLayout()
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 5, 0),
				Padding = new Thickness(10),
				BackgroundColor = Color.Green,
			};

			// All four corners bind to the same CornerRadius value, so the badge corners stay
			// uniform.
			_border.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, "CornerRadius");
			_border.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, "CornerRadius");
			_border.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, "CornerRadius");
			_border.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, "CornerRadius");

			_border.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

			var createWorkOrderTap = new TapGestureRecognizer();
			// The command is resolved on the entry's binding context, not the page's.
			createWorkOrderTap.SetBinding(TapGestureRecognizer.CommandProperty, "CreateWorkOrderCommand");
			_border.GestureRecognizers.Add(createWorkOrderTap);

			var _labelContainer = new Label()
			{
				FontSize = 14,
				TextColor = Color.White
			};
			_labelContainer.SetBinding(Label.TextProperty, "WorkOrderType");

			var _workOrderNumberLayout = new StackLayout
			{
				Margin = new Thickness(0, 5, 0, 5),
				Orientation = StackOrientation.Horizontal,
			};
			_workOrderNumberLayout.SetBinding(VisualElement.IsVisibleProperty, "IsWorkOrderComplete");

			// Page resources are searched first, then application resources. If neither has the
			// key, the converter stays null, the cast yields null, and the binding passes the raw
			// bool.
			object invertBoolConverter = null;
			if (!Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter) && Application.Current != null)
			{
				Application.Current.Resources.TryGetValue("InvertBoolConverter", out invertBoolConverter);
			}

			var _labelEmptyWorkOrder = new Label()
			{
				Text="Work Order # ",
			};
			// With the converter found, the label shows only while SI7workorderExists is false.
			_labelEmptyWorkOrder.SetBinding(VisualElement.IsVisibleProperty, new Binding("SI7workorderExists", converter: invertBoolConverter as IValueConverter));

			var _labelMainContainer = new Label();
			_labelMainContainer.SetBinding(Label.TextProperty, "WorkOrderNumberText");

			// The tree is assembled bottom-up, and the outer stack's add order puts the badge row
			// above the number row.
			_border.Children.Add(_labelContainer);
			_stackLayout.Children.Add(_border);
			_outerStackLayout.Children.Add(_stackLayout);
			_workOrderNumberLayout.Children.Add(_labelEmptyWorkOrder);
			_workOrderNumberLayout.Children.Add(_labelMainContainer);
			_outerStackLayout.Children.Add(_workOrderNumberLayout);
			_myContainer.Children.Add(_outerStackLayout);
			return _myContainer;
		}
	}
}
