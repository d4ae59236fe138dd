/*
 * Builds, in code, the visual tree for one row of a card: a grid with a star-sized content row and
 * a one-unit separator row. The content row holds a padded, tappable stack with a gray label.
 * Tapping the stack runs NavigateToModuleDetailsCommand from the row's binding context. The label
 * shows Value from that context's PrimaryModuleAttributeContent, and every element shares one name
 * scope.
 */
using System;  using Xamarin.Forms; namespace TelviVo.Styles{ 
using Xamarin.Forms;
    
using Xamarin.Forms.Xaml;
    
public partial class CardTemplates : global::Xamarin.Forms.ResourceDictionary {
private sealed partial class ModuleCardTemplate {
/// <summary>
/// Produces the row's element tree through LoadDataTemplate, which builds a new grid on each call.
/// </summary>
internal sealed class PrimaryAttributeRowTemplate {
internal object[] parentValues;
internal CardTemplates root;
public PrimaryAttributeRowTemplate() {
}
/// <summary>
/// Creates every element up front, then sizes, binds and nests them, and returns the grid as the
/// row's root.
/// </summary>
internal object LoadDataTemplate() {
global::Xamarin.Forms.RowDefinition contentRow = new global::Xamarin.Forms.RowDefinition();
global::Xamarin.Forms.RowDefinition separatorRow = new global::Xamarin.Forms.RowDefinition();
global::Xamarin.Forms.ColumnDefinition mainColumn = new global::Xamarin.Forms.ColumnDefinition();
global::Xamarin.Forms.Xaml.BindingExtension commandBinding = new global::Xamarin.Forms.Xaml.BindingExtension();
global::Xamarin.Forms.TapGestureRecognizer tapGesture = new global::Xamarin.Forms.TapGestureRecognizer();
global::Xamarin.Forms.Xaml.BindingExtension contentBinding = new global::Xamarin.Forms.Xaml.BindingExtension();
global::Xamarin.Forms.Xaml.BindingExtension valueBinding = new global::Xamarin.Forms.Xaml.BindingExtension();
global::Xamarin.Forms.Label valueLabel = new global::Xamarin.Forms.Label();
global::Xamarin.Forms.StackLayout contentLayout = new global::Xamarin.Forms.StackLayout();
global::Xamarin.Forms.BoxView separator = new global::Xamarin.Forms.BoxView();
global::Xamarin.Forms.StackLayout separatorLayout = new global::Xamarin.Forms.StackLayout();
// A single NameScope is attached to the grid and to each child, so names resolve within this one
// row instance and not across rows.
global::Xamarin.Forms.Grid cardGrid = new global::Xamarin.Forms.Grid();var nameScope = new global::Xamarin.Forms.Internals.NameScope();
global::Xamarin.Forms.Internals.NameScope.SetNameScope(cardGrid, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(contentRow, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(separatorRow, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(mainColumn, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(contentLayout, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(tapGesture, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(valueLabel, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(separatorLayout, nameScope);
global::Xamarin.Forms.Internals.NameScope.SetNameScope(separator, nameScope);
// The star height gives the content row all space left after the separator row, which is fixed at
// 1 unit below.
contentRow.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
cardGrid.RowDefinitions.Add(contentRow);
separatorRow.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1"));
cardGrid.RowDefinitions.Add(separatorRow);
mainColumn.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
cardGrid.ColumnDefinitions.Add(mainColumn);
// Padding is 10 on the left and right and 0 on the top and bottom, so the label's 40-unit height
// sets the content height.
contentLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10, 0, 10, 0));
contentLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
contentLayout.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
contentLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
commandBinding.Path = "NavigateToModuleDetailsCommand";
// The binding has only a path and no explicit source, so it resolves against whatever
// BindingContext the row inherits.
var commandBindingValue = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)commandBinding).ProvideValue(null);
tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, commandBindingValue);
contentLayout.GestureRecognizers.Add(tapGesture);
contentBinding.Path = "PrimaryModuleAttributeContent";
var contentBindingValue = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)contentBinding).ProvideValue(null);
// Rebinding the label's own BindingContext makes the Value path below resolve against
// PrimaryModuleAttributeContent rather than the row's context. For example, if that object's Value
// is "12", the label shows "12".
valueLabel.SetBinding(global::Xamarin.Forms.BindableObject.BindingContextProperty, contentBindingValue);
valueBinding.Path = "Value";
var valueBindingValue = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)valueBinding).ProvideValue(null);
valueLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, valueBindingValue);
valueLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14"));
valueLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Gray);
// A fixed 40-unit height with centred vertical text keeps rows the same height whatever the text
// size.
valueLabel.SetValue(Xamarin.Forms.VisualElement.HeightRequestProperty, 40d);
valueLabel.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
contentLayout.Children.Add(valueLabel);
cardGrid.Children.Add(contentLayout);
// The separator's wrapper goes in row 1, so it fills the 1-unit row under the content.
separatorLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
separatorLayout.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
// An opaque colour given as byte components. The 1-unit height matches the separator row, and
// FillAndExpand stretches the line across the column.
separator.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.FromRgba(229,234,245,255));
separator.SetValue(Xamarin.Forms.VisualElement.HeightRequestProperty, 1d);
separator.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
separatorLayout.Children.Add(separator);
cardGrid.Children.Add(separatorLayout);
return cardGrid;
}
}
}
private sealed partial class TemplateScope {
/// <summary>
/// Mirrors the two fields of the row template. This class declares no method that builds elements.
/// </summary>
internal object[] parentValues;
internal CardTemplates root;
public TemplateScope() {
}
}
}
}
