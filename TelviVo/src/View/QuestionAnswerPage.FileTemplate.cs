/*
 * Builds in code the view tree for one document question: a header with a "Find Document" button
 * and a saved-document count, above a list of documents that scrolls horizontally.
 * LoadDataTemplate creates the controls and binds most of their properties to paths on the
 * inherited binding context. The button row's visibility is instead bound through an element
 * looked up on the owning page. The list's item template also comes from the page, so root must be
 * assigned before LoadDataTemplate runs.
 */
using System.Linq;
using System.Linq;
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private sealed partial class DocumentQuestionTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// Owning page. LoadDataTemplate dereferences it for the name lookup and for the item
            /// template, so a null value throws a NullReferenceException there.
            /// </summary>
            internal QuestionAnswerPage root;

            internal object LoadDataTemplate()
            {
                // Row 0 is sized to fit the header, and row 1 takes the remaining height for the
                // scrolling list. The single star column spans the full width.
                var grid = new Grid { RowSpacing = 20 };
                // Each created tree gets a fresh scope, so the "documentList" name registered
                // below stays local to this instance rather than clashing with other instances on
                // the page.
                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var headerStack = new StackLayout { Margin = new Thickness(0, 0, 0, 30) };
                Grid.SetRow(headerStack, 0);
                Grid.SetColumn(headerStack, 0);

                var buttonRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Unlike the other bindings, this one reads EditingEnabled from the BindingContext
                // of the page's "questionContainer" element. The button row therefore follows the
                // container's editing state, not the item's own context.
                buttonRow.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("BindingContext.EditingEnabled", source: root.FindByName<object>("questionContainer")));

                var findDocumentButton = new BorderedStackLayout
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(10),
                    BackgroundColor = Color.Green
                };
                // All four corners bind to the same CornerRadius path, so the button is rounded
                // uniformly.
                findDocumentButton.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("CornerRadius"));
                findDocumentButton.SetValue(BorderedStackLayout.BorderColorProperty, Color.Gray);

                var findDocumentTap = new TapGestureRecognizer();
                // The layout has no Clicked event, so a tap anywhere on the bordered button runs
                // FindDocumentCommand from the bound context.
                findDocumentTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("FindDocumentCommand"));
                findDocumentButton.GestureRecognizers.Add(findDocumentTap);

                var findDocumentContent = new StackLayout { Orientation = StackOrientation.Horizontal };
                findDocumentContent.Children.Add(new Label
                {
                    Text = "Find Document",
                    FontSize = 14,
                    TextColor = Color.White
                });
                findDocumentButton.Children.Add(findDocumentContent);
                buttonRow.Children.Add(findDocumentButton);
                headerStack.Children.Add(buttonRow);

                var countRow = new StackLayout
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    Orientation = StackOrientation.Horizontal
                };
                countRow.Children.Add(new Label { Text = "Saved Documents: " });
                var countLabel = new Label();
                // The prefix label holds static text, and only this label follows DocumentCount.
                countLabel.SetBinding(Label.TextProperty, new Binding("DocumentCount"));
                countRow.Children.Add(countLabel);
                headerStack.Children.Add(countRow);
                grid.Children.Add(headerStack);

                var scrollView = new CustomScrollView
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = ScrollOrientation.Horizontal
                };
                Grid.SetColumn(scrollView, 0);
                Grid.SetRow(scrollView, 1);
                // When HasDocumentsToDisplay is false the whole list area is hidden, and only the
                // header remains.
                scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasDocumentsToDisplay"));

                var documentList = new ItemsStack { BackgroundColor = Color.Transparent };
                ((INameScope)nameScope).RegisterName("documentList", documentList);
                documentList.SetBinding(ItemsStack.ItemsSourceProperty, new Binding("DocumentValues"));
                // Selection is disabled, and the entries are laid out side by side to match the
                // horizontal scroll view that wraps the list.
                documentList.SetValue(ItemsStack.DisableSelectionProperty, true);
                documentList.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                // The list itself is passed to the page's factory, which supplies the template
                // used for each entry of DocumentValues.
                documentList.SetValue(ItemsStack.ItemTemplateProperty, root.CreateDocumentTemplate(documentList));

                scrollView.Content = documentList;
                grid.Children.Add(scrollView);
                return grid;
            }

            internal sealed partial class DocumentItemTemplate
            {
                /// <summary>
                /// Same pair of state fields as the enclosing template: a value array and the
                /// owning page.
                /// </summary>
                internal object[] parentValues;
                internal QuestionAnswerPage root;
            }
        }
    }
}
