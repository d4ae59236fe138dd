/*
 * Builds in code the view tree for a data template: a "Find Document" button, a saved-document
 * count, and a horizontally scrolling list of documents. LoadDataTemplate makes a two-row grid,
 * with the header in an auto-height row and the list in a star row that takes the remaining
 * height. Most bindings resolve against the template's own binding context. The header's button
 * row instead reads EditingEnabled from the page element named questionGroupList. Both that lookup
 * and the per-item template go through root, so root must be set before LoadDataTemplate runs.
 */
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        private sealed class FindDocumentSectionTemplate
        {
            /// <summary>
            /// The owning page; the FindByName lookup and the item-template lambda both dereference
            /// it.
            /// </summary>
            internal QuestionAnswerListViewPage root;

            internal object LoadDataTemplate()
            {
                var grid = new Grid { RowSpacing = 20d };
                // A separate name scope per grid keeps the "documentList" name registered below
                // local to this template instance, so repeated instances do not collide on the
                // page.
                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);

                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var headerStack = new StackLayout { Margin = new Thickness(0d, 0d, 0d, 30d) };
                Grid.SetRow(headerStack, 0);
                Grid.SetColumn(headerStack, 0);

                var findDocumentRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Visibility follows the page-level view model, not this item's context: the
                // source is the page element questionGroupList, and the path reads EditingEnabled
                // from its BindingContext.
                findDocumentRow.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("BindingContext.EditingEnabled", source: root.FindByName<object>("questionGroupList")));

                var findDocumentButton = new BorderedStackLayout
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5d, 0d, 0d, 0d),
                    Padding = new Thickness(10d),
                    BackgroundColor = Color.Green
                };
                // All four corners bind to the same CornerRadius value, so the rounding is
                // uniform.
                findDocumentButton.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

                // The bordered layout acts as the button: a tap runs FindDocumentCommand from the
                // binding context.
                var findDocumentTap = new TapGestureRecognizer();
                findDocumentTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("FindDocumentCommand"));
                findDocumentButton.GestureRecognizers.Add(findDocumentTap);

                var findDocumentContent = new StackLayout { Orientation = StackOrientation.Horizontal };
                var findDocumentLabel = new Label
                {
                    Text = "Find Document",
                    FontSize = 14d,
                    TextColor = Color.White
                };
                findDocumentContent.Children.Add(findDocumentLabel);
                findDocumentButton.Children.Add(findDocumentContent);
                findDocumentRow.Children.Add(findDocumentButton);
                headerStack.Children.Add(findDocumentRow);

                var documentCountRow = new StackLayout
                {
                    Margin = new Thickness(0d, 5d, 0d, 5d),
                    Orientation = StackOrientation.Horizontal
                };
                documentCountRow.Children.Add(new Label { Text = "Saved Documents: " });
                var documentCountLabel = new Label();
                // Only the number is bound; the fixed prefix comes from the preceding label.
                documentCountLabel.SetBinding(Label.TextProperty, new Binding("DocumentCount"));
                documentCountRow.Children.Add(documentCountLabel);
                headerStack.Children.Add(documentCountRow);

                grid.Children.Add(headerStack);

                var documentScroll = new CustomScrollView
                {
                    Margin = new Thickness(0d, 10d, 0d, 10d),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = ScrollOrientation.Horizontal
                };
                Grid.SetColumn(documentScroll, 0);
                Grid.SetRow(documentScroll, 1);
                // When HasDocumentsToDisplay is false the scroll area is hidden and the star row
                // shows nothing.
                documentScroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasDocumentsToDisplay"));

                var documentList = new ItemsStack();
                ((INameScope)nameScope).RegisterName("documentList", documentList);
                // DocumentValues is shown side by side, with selection disabled and a transparent
                // background.
                documentList.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("DocumentValues"));
                documentList.SetValue(ItemsStack.DisableSelectionProperty, true);
                documentList.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);
                documentList.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                // The lambda captures root and documentList and runs each time an item view is
                // created, after this method has returned. The page's LoadDocumentTemplate
                // receives the list itself.
                documentList.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(() => root.LoadDocumentTemplate(documentList)));

                documentScroll.Content = documentList;
                grid.Children.Add(documentScroll);

                return grid;
            }

            internal sealed partial class DocumentItemTemplate
            {
                /// <summary>
                /// Reference back to the page for the nested item template; nothing in this method
                /// assigns it.
                /// </summary>
                internal QuestionAnswerListViewPage root;
            }
        }
    }
}
