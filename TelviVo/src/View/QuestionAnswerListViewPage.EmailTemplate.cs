/*
 * Builds the item layout for an email-style answer in the question and answer list. It is a
 * three-row, two-column grid: an edit icon and a text entry share the first row, a red
 * required-field notice sits in the second, and a list of validation messages fills the third.
 * Because the template is a factory, each item gets its own controls, and their bindings resolve
 * against that item (CornerRadius, TextValue, IsValid, ErrorStrings and the rest). The exception
 * is the entry's enabled state, which follows questionGroupList. Validity flows back to the item
 * two-way, and the error list hides whenever IsValid is true.
 */
using Unity;
using TelviVo.CustomControls;
using TelviVo.DataAccess;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        /// <summary>
        /// Returns a DataTemplate rather than a view, so no control exists until the template's
        /// factory lambda runs for an item, and each run yields a separate control tree.
        /// </summary>
        public DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // All three rows are Auto, so the notice and error rows take no height when their
                // content is hidden. The 1* and 9* columns split the width one to nine; a
                // 300-unit-wide item gives the icon 30 and the entry 270, since ColumnSpacing is
                // 0.
                var outerGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")},
                        new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")},
                        new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")}
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1*")},
                        new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("9*")}
                    }
                };

                #region Edit Answer symbol
                {
                    // Only the left corners of this border are bound to CornerRadius, and the
                    // entry's border below binds only the right corners. Placed side by side in
                    // row 0, the two cells read as one rounded box.
                    var expandCollapseStackLayout = new BorderedStackLayout()
                    {
                        BorderColor = Color.Gray,
                        Padding = new OnPlatform<Thickness>
                        {
                            iOS = new Thickness(5, 10, 5, 10),
                            Android = new Thickness(5, 0, 5, 0)
                        }
                    };
                    expandCollapseStackLayout.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
                    expandCollapseStackLayout.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
                    Grid.SetRow(expandCollapseStackLayout, 0);
                    Grid.SetColumn(expandCollapseStackLayout, 0);
                    // Filling both directions lets this border stretch to the height of the entry
                    // cell in the same row, so the two halves line up.
                    expandCollapseStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                    expandCollapseStackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

                    var stackLayout = new StackLayout();
                    stackLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                    stackLayout.HorizontalOptions = LayoutOptions.Center;
                    var openClosedIconLabel = new CustomControls.IconLabel()
                    {
                        FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("24")
                    };
                    // The glyph is resolved from the icon name once and is not bound, so it stays
                    // the same whatever the item's state.
                    openClosedIconLabel.SetValue(CustomControls.IconLabel.IconProperty, new CustomControls.MaterialIconsConverter().ConvertFromInvariantString("ic_edit"));

                    stackLayout.Children.Add(openClosedIconLabel);
                    expandCollapseStackLayout.Children.Add(stackLayout);
                    outerGrid.Children.Add(expandCollapseStackLayout);
                }
                #endregion

                var entryStackLayout = new BorderedStackLayout()
                {
                    BorderColor = Color.Gray,
                    Padding = new OnPlatform<Thickness>
                    {
                        iOS = new Thickness(5, 10, 5, 10),
                        Android = new Thickness(5, 0, 5, 0)
                    }
                };
                entryStackLayout.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
                entryStackLayout.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
                Grid.SetRow(entryStackLayout, 0);
                Grid.SetColumn(entryStackLayout, 1);
                entryStackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

                // The keyboard is requested through KeyboardTypeConverter from the string Email,
                // so the platform shows its email-entry keyboard.
                var entry = new CustomControls.CustomEntry()
                {
                    FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("16"),
                    Keyboard = new KeyboardTypeConverter().ConvertFromInvariantString("Email") as Keyboard,
                    Placeholder = "Answer Here"
                };
                // The source here is questionGroupList, not the item, so every entry built from
                // this template is enabled or disabled together. The path starts with
                // BindingContext because the source is the control itself, not its context.
                entry.SetBinding(IsEnabledProperty, new Binding("BindingContext.EditingEnabled", source: questionGroupList));
                entry.SetValue(CustomControls.CustomEntry.HideEntryUnderlineProperty, true);
                // TwoWay writes the validity the entry reports back to the item's IsValid, and the
                // error list in row 2 uses that value to decide its visibility.
                entry.SetBinding(CustomControls.CustomEntry.IsValidProperty, new Binding("IsValid", mode: BindingMode.TwoWay));
                entry.SetBinding(CustomControls.CustomEntry.ErrorStringsProperty, new Binding("ErrorStrings"));
                entry.SetBinding(CustomControls.CustomEntry.QuestionDtoProperty, new Binding("QuestionDto"));
                // TwoWay keeps the item's TextValue in step with what the user types, and lets
                // values already on the item show when the cell appears.
                entry.SetBinding(Entry.TextProperty, new Binding("TextValue", mode: BindingMode.TwoWay));
                entryStackLayout.Children.Add(entry);
                outerGrid.Children.Add(entryStackLayout);

                {
                    var requiredFieldTextLabel = new Label()
                    {
                        FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("8"),
                        TextColor = Color.Red
                    };
                    requiredFieldTextLabel.SetBinding(Label.TextProperty, new Binding("RequiredFieldText"));
                    // The notice shows only for items whose IsRequired is true, and it spans both
                    // columns so it centers under the whole row.
                    requiredFieldTextLabel.SetBinding(IsVisibleProperty, new Binding("IsRequired"));
                    Grid.SetRow(requiredFieldTextLabel, 1);
                    Grid.SetColumnSpan(requiredFieldTextLabel, 2);
                    requiredFieldTextLabel.XAlign = TextAlignment.Center;

                    outerGrid.Children.Add(requiredFieldTextLabel);
                }

                #region Error stacklayout
                {
                    var errorStackLayout = new ItemsStack
                    {
                        Margin = new Thickness(0, 5, 0, 5)
                    };
                    Grid.SetRow(errorStackLayout, 2);
                    Grid.SetColumnSpan(errorStackLayout, 2);
                    // One child is generated for each string in the item's ErrorStrings.
                    errorStackLayout.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("ErrorStrings"));
                    // The converter and the styles below are fetched by key from the application
                    // resources at the moment each item is built, so those keys must be defined
                    // before the list renders. The converter flips the value, so the list shows
                    // only when IsValid is false.
                    errorStackLayout.SetBinding(IsVisibleProperty, new Binding("IsValid", converter: (IValueConverter)Xamarin.Forms.Application.Current.Resources["InvertBoolConverter"]));
                    errorStackLayout.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(() =>
                    {
                        var errorIconLabel = new CustomControls.IconLabel()
                        {
                            FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("20"),
                            Style = (Style)Xamarin.Forms.Application.Current.Resources["ErrorIcon"]
                        };
                        errorIconLabel.SetValue(CustomControls.IconLabel.IconProperty, new CustomControls.MaterialIconsConverter().ConvertFromInvariantString("ic_error_outline"));

                        var errorTextLabel = new CustomControls.MultiLineLabel()
                        {
                            XAlign = TextAlignment.Start,
                            Style = (Style)Xamarin.Forms.Application.Current.Resources["ErrorTextLabel"],
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(MultiLineLabel))
                        };
                        // The binding path "." binds the label to the error string itself, because
                        // each generated child's context is one element of ErrorStrings.
                        errorTextLabel.SetBinding(MultiLineLabel.TextProperty, new Binding("."));

                        // The icon and message are stacked inside a BorderedStackLayout with no
                        // border color or orientation set here.
                        return new BorderedStackLayout()
                        {
                            Children =
                            {
                                errorIconLabel,
                                errorTextLabel
                            }
                        };
                    }));

                    outerGrid.Children.Add(errorStackLayout);
                }
                #endregion
                // This grid is the root view handed back for one item each time the template is
                // used.
                return outerGrid;
            });
        }
    }
}
