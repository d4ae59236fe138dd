/*
 * Builds the search card: a shadowed frame around a three-row grid, with the module picker in row
 * 0, the search inputs in row 1 and the action buttons in row 2. Row 1 holds both an advanced
 * stack and a simple stack, and bindings to IsSimpleSearch and its inverse decide which of them
 * shows. Every value and command comes from bindings, so the binding context passed to the card
 * must expose the property names used here. Each condition list inflates its items through a
 * nested template loader. That loader receives root for resource lookups and a chain of enclosing
 * elements built by PrependParents.
 */
using System;
using System.Collections.Generic;
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.Styles
{
    public partial class CardTemplates : ResourceDictionary
    {
        private sealed partial class SearchCardTemplate
        {
            /// <summary>
            /// Each call builds a new element tree and returns the outer Frame, so every card that
            /// uses this template gets its own controls and its own nested templates.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    HasShadow = true,
                    OutlineColor = Color.Gray
                };

                // Three auto-height rows and one star column, where row 1 is shared by the
                // advanced and simple stacks.
                var grid = new Grid { RowSpacing = 10 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Module selection
                var moduleStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(moduleStack, 0);
                Grid.SetColumn(moduleStack, 0);

                var offlineLabel = new Label
                {
                    Text = "You are offline, your results may contain more information than expected.",
                    FontSize = 16,
                    TextColor = Color.Green,
                    FontAttributes = FontAttributes.Bold
                };
                // The text is fixed and only its visibility changes, following the
                // DisplaySearchMessage value on the binding context.
                offlineLabel.SetBinding(VisualElement.IsVisibleProperty, "DisplaySearchMessage");
                moduleStack.Children.Add(offlineLabel);

                var searchInLabel = new Label
                {
                    Text = "Search In",
                    FontSize = 16,
                    TextColor = Color.Gray,
                    FontAttributes = FontAttributes.Bold
                };
                moduleStack.Children.Add(searchInLabel);

                var modulePicker = new BindablePicker();
                modulePicker.SetValue(BindablePicker.FontSizeProperty, 14);
                modulePicker.SetBinding(BindablePicker.ItemsSourceProperty, "SearchModules");
                // This uses SetValue rather than SetBinding, so the picker receives the literal
                // string "Module.Name" and does not resolve it against the binding context.
                modulePicker.SetValue(BindablePicker.DisplayPropertyProperty, "Module.Name");
                modulePicker.SetBinding(BindablePicker.SelectedItemProperty, "SelectedModule");
                moduleStack.Children.Add(modulePicker);
                grid.Children.Add(moduleStack);

                // Advanced search
                var advancedSearchStack = new StackLayout();
                Grid.SetRow(advancedSearchStack, 1);
                Grid.SetColumn(advancedSearchStack, 0);
                // Looks in root first and then in the application resources, so the template fails
                // to load with a KeyNotFoundException if no InvertBoolConverter is registered in
                // either place.
                var invertBoolConverter = (IValueConverter)FindResource(root, "InvertBoolConverter");
                // The advanced stack shows when IsSimpleSearch is false. Together with the direct
                // binding on the simple stack, exactly one of the two row-1 stacks is visible for
                // any boolean value.
                advancedSearchStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSimpleSearch", converter: invertBoolConverter));

                var advancedSearchForLabel = new Label
                {
                    Text = "Search For",
                    FontSize = 16,
                    TextColor = Color.Gray,
                    FontAttributes = FontAttributes.Bold
                };
                advancedSearchStack.Children.Add(advancedSearchForLabel);

                var conditionsStack = new ItemsStack();
                conditionsStack.SetBinding(ItemsStack.ItemsSourceProperty, "SearchConditions");
                conditionsStack.SetValue(ItemsStack.DisableSelectionProperty, true);
                // The nested loader shares root, so resource lookups inside condition items search
                // the same dictionary first.
                var conditionLoader = new TemplateFactories.SearchInputCardTemplate { root = root };
                // The DataTemplate keeps the factory and does not run it here, so setting
                // parentValues on the next line still takes effect before any item is built.
                var conditionTemplate = new DataTemplate(conditionLoader.LoadDataTemplate);
                // The chain is the item template, its ItemsStack, the advanced stack, the grid and
                // the frame, followed by this template's own parentValues. If this loader's
                // parentValues is [A, B], the nested loader gets seven entries ending in A, B.
                conditionLoader.parentValues = PrependParents(conditionTemplate, conditionsStack, advancedSearchStack, grid, frame);
                conditionsStack.SetValue(ItemsStack.ItemTemplateProperty, conditionTemplate);
                advancedSearchStack.Children.Add(conditionsStack);
                grid.Children.Add(advancedSearchStack);

                // Simple search
                var simpleSearchStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(simpleSearchStack, 1);
                Grid.SetColumn(simpleSearchStack, 0);
                simpleSearchStack.SetBinding(VisualElement.IsVisibleProperty, "IsSimpleSearch");

                var simpleSearchForLabel = new Label
                {
                    Text = "Search For",
                    FontSize = 14,
                    TextColor = Color.Gray,
                    FontAttributes = FontAttributes.Bold
                };
                simpleSearchStack.Children.Add(simpleSearchForLabel);

                var queryStack = new StackLayout { Orientation = StackOrientation.Horizontal };

                var queryEntry = new Entry
                {
                    Placeholder = "Enter a Search Term",
                    FontSize = 14,
                    TextColor = Color.Gray,
                    Keyboard = Keyboard.Text,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // TwoWay lets typing in the entry write back to SimpleSearchQuery as well as
                // showing its current value.
                queryEntry.SetBinding(Entry.TextProperty, "SimpleSearchQuery", BindingMode.TwoWay);
                queryStack.Children.Add(queryEntry);

                var clearIcon = new IconLabel
                {
                    FontSize = 26,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.End
                };
                // The icon is set from the name through MaterialIconsConverter instead of through
                // a binding, so it is the same for every card.
                clearIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_highlight_off"));
                var clearTap = new TapGestureRecognizer();
                // No CommandParameter is set, so DeleteSingletonCommand runs without knowing which
                // card was tapped.
                clearTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteSingletonCommand");
                clearIcon.GestureRecognizers.Add(clearTap);
                queryStack.Children.Add(clearIcon);
                simpleSearchStack.Children.Add(queryStack);

                // This list is bound to the same SearchConditions as the advanced list. It gets
                // its own loader and a parent chain that goes through simpleSearchStack, so each
                // mode's items see their own ancestors.
                var simpleConditionsStack = new ItemsStack();
                simpleConditionsStack.SetBinding(ItemsStack.ItemsSourceProperty, "SearchConditions");
                simpleConditionsStack.SetValue(ItemsStack.DisableSelectionProperty, true);
                var simpleConditionLoader = new TemplateFactories.SearchInputCardTemplate { root = root };
                var simpleConditionTemplate = new DataTemplate(simpleConditionLoader.LoadDataTemplate);
                simpleConditionLoader.parentValues = PrependParents(simpleConditionTemplate, simpleConditionsStack, simpleSearchStack, grid, frame);
                simpleConditionsStack.SetValue(ItemsStack.ItemTemplateProperty, simpleConditionTemplate);
                simpleSearchStack.Children.Add(simpleConditionsStack);
                grid.Children.Add(simpleSearchStack);

                // Actions
                var actionStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(actionStack, 2);
                Grid.SetColumn(actionStack, 0);

                var actionGrid = new Grid
                {
                    ColumnSpacing = 1.5,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                actionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // After the 1.5 column spacing is taken off, the star weights 2 : 1 : 1.2 split
                // the remaining width into 2/4.2 (about 48%) for Reset, 1/4.2 (about 24%) for Scan
                // and 1.2/4.2 (about 29%) for Search.
                actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) });

                var resetButton = new Button
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = "Reset Defaults"
                };
                Grid.SetRow(resetButton, 0);
                Grid.SetColumn(resetButton, 0);
                resetButton.SetBinding(Button.CommandProperty, "RefeshCommand");
                actionGrid.Children.Add(resetButton);

                var scanButton = new Button
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 0),
                    Text = "Scan"
                };
                Grid.SetRow(scanButton, 0);
                Grid.SetColumn(scanButton, 1);
                scanButton.SetBinding(Button.CommandProperty, "ScanBarcodeCommand");
                // Star columns are sized by weight, not by their content, so the middle column
                // keeps its share even when ScanButtonVisible hides the button.
                scanButton.SetBinding(VisualElement.IsVisibleProperty, "ScanButtonVisible");
                actionGrid.Children.Add(scanButton);

                var searchButton = new Button
                {
                    HorizontalOptions = LayoutOptions.End,
                    Text = "Search"
                };
                Grid.SetRow(searchButton, 0);
                Grid.SetColumn(searchButton, 2);
                searchButton.SetBinding(Button.CommandProperty, "SearchCommand");
                // The command binding and SearchButtonEnabled are separate, so the button can be
                // disabled here whatever the command's own state is.
                searchButton.SetBinding(VisualElement.IsEnabledProperty, "SearchButtonEnabled");
                actionGrid.Children.Add(searchButton);

                actionStack.Children.Add(actionGrid);
                grid.Children.Add(actionStack);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Returns the given values first, followed by this loader's parentValues, or the given
            /// values alone when parentValues is null. For example, values [T, S] with parentValues
            /// [P] give [T, S, P].
            /// </summary>
            private object[] PrependParents(params object[] values)
            {
                var parents = parentValues ?? new object[0];
                var result = new object[values.Length + parents.Length];
                values.CopyTo(result, 0);
                parents.CopyTo(result, values.Length);
                return result;
            }

            /// <summary>
            /// The local dictionary wins over the application resources when both contain the key.
            /// A null dictionary or a null Application.Current is skipped instead of dereferenced.
            /// </summary>
            private static object FindResource(ResourceDictionary dictionary, string key)
            {
                object value;
                if (dictionary != null && dictionary.TryGetValue(key, out value))
                {
                    return value;
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                // The exception is thrown only when neither the local dictionary nor the
                // application resources have the key.
                throw new KeyNotFoundException(string.Format("StaticResource not found for key {0}", key));
            }
        }
    }
}
