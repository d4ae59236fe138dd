/*
 * Builds the visual tree for a "places near me" card in code. The result is a framed grid with
 * three rows: an image header with a bound title, a middle row that switches between a
 * loading/message panel and an item list, and a footer of tap targets bound to commands.
 * LoadDataTemplate creates fresh elements on each call, and every binding uses a path on the
 * inherited binding context. Item rows come from a nested PrimaryAttributeRowTemplate. It receives
 * this card's containers ahead of parentValues, so lookups search nearest first. FindResource
 * resolves keys through parentValues, then application resources.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.CustomControls;
using Xamarin.Forms;

namespace TelviVo.Styles
{
    public partial class CardTemplates : ResourceDictionary
    {
        private sealed partial class PlacesNearMeCardTemplate
        {
            /// <summary>
            /// Ordered containers searched by FindResource, nearest first. LoadDataTemplate needs
            /// this set to a non-null array, because Concat throws on null, even though
            /// FindResource tolerates null.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Passed unchanged to the nested row template; not otherwise read here.
            /// </summary>
            internal CardTemplates root;

            /// <summary>
            /// Returns the root Frame as object so it can serve as a DataTemplate LoadTemplate
            /// callback. Each call yields an independent element tree.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Zero padding lets the header image reach the frame edges.
                var frame = new Frame
                {
                    HasShadow = true,
                    Padding = new Thickness(0),
                    OutlineColor = Color.Gray
                };

                var cardGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // The three rows hold the header, the middle area and the footer. The loading
                // panel and the content list both sit in row 1, and opposite visibility bindings
                // keep only one shown.
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Header: image with the card title on top
                var headerStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
                Grid.SetRow(headerStack, 0);
                Grid.SetColumn(headerStack, 0);

                var headerLayout = new RelativeLayout();

                var headerImage = new Image
                {
                    Source = "Mobile_NearMe2.png",
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The width follows the header layout and the height is fixed at 88, so AspectFill
                // crops the picture to fill that band.
                RelativeLayout.SetWidthConstraint(headerImage, Constraint.RelativeToParent(parent => parent.Width));
                headerImage.HeightRequest = 88;
                ((ICollection<Xamarin.Forms.View>)headerLayout.Children).Add(headerImage);

                var titleLabel = new MultiLineLabel();
                // The title is placed at 30% of the header width and 40% of its height. For
                // example, a 360-wide, 88-high header puts it at x = 108, y = 35.2.
                RelativeLayout.SetXConstraint(titleLabel, Constraint.RelativeToParent(parent => parent.Width * 0.3));
                RelativeLayout.SetYConstraint(titleLabel, Constraint.RelativeToParent(parent => parent.Height * 0.4));
                titleLabel.SetBinding(Label.TextProperty, "CardTitle");
                titleLabel.FontSize = 28;
                titleLabel.TextColor = Color.White;
                // One line with NoWrap keeps a long title from growing the header; excess text
                // runs past the visible area.
                titleLabel.SetValue(MultiLineLabel.LineCountProperty, 1);
                titleLabel.LineBreakMode = LineBreakMode.NoWrap;
                titleLabel.FontAttributes = FontAttributes.Bold;
                ((ICollection<Xamarin.Forms.View>)headerLayout.Children).Add(titleLabel);

                headerStack.Children.Add(headerLayout);
                cardGrid.Children.Add(headerStack);

                // Loading indicator and status message while no content is shown
                var invertBoolConverter = (IValueConverter)FindResource("InvertBoolConverter");

                var loadingStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(loadingStack, 1);
                Grid.SetColumn(loadingStack, 0);
                // Visible exactly when ShowCardContent is false, the inverse of contentStack
                // below.
                loadingStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCardContent", converter: invertBoolConverter));

                var activityIndicator = new ActivityIndicator
                {
                    Margin = new Thickness(0, 15, 0, 15),
                    Color = Color.Green
                };
                // The spinner runs and shows only while CardIsLoading is true. The message label
                // uses the inverted value, so the spinner and the message alternate within this
                // panel.
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "CardIsLoading");
                activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "CardIsLoading");
                loadingStack.Children.Add(activityIndicator);

                var messageLabel = new Label { Margin = new Thickness(10, 15, 10, 15) };
                messageLabel.SetBinding(Label.TextProperty, "CardMessage");
                messageLabel.TextColor = Color.Gray;
                messageLabel.FontSize = 12;
                messageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CardIsLoading", converter: invertBoolConverter));
                loadingStack.Children.Add(messageLabel);

                cardGrid.Children.Add(loadingStack);

                // Card content list
                var contentStack = new StackLayout();
                Grid.SetRow(contentStack, 1);
                Grid.SetColumn(contentStack, 0);
                // Shares row 1 with loadingStack; ShowCardContent picks which one appears.
                contentStack.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");
                contentStack.VerticalOptions = LayoutOptions.FillAndExpand;

                var itemsStack = new ItemsStack();
                itemsStack.SetBinding(ItemsStack.ItemsSourceProperty, "DisplayedContentList");
                // Rows are display-only; selection is turned off on the list.
                itemsStack.SetValue(ItemsStack.DisableSelectionProperty, true);
                itemsStack.BackgroundColor = Color.Transparent;
                itemsStack.HorizontalOptions = LayoutOptions.Fill;

                var itemTemplate = new DataTemplate();
                var itemTemplateLoader = new ModuleCardTemplate.PrimaryAttributeRowTemplate();
                // Prepends this card's containers, innermost first, to the outer chain: item
                // template, items stack, content stack, grid, frame, then the original
                // parentValues. A scan like FindResource's then finds the closest definition of a
                // key first.
                itemTemplateLoader.parentValues = new object[] { itemTemplate, itemsStack, contentStack, cardGrid, frame }
                    .Concat(parentValues)
                    .ToArray();
                itemTemplateLoader.root = root;
                ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
                itemsStack.SetValue(ItemsStack.ItemTemplateProperty, itemTemplate);

                contentStack.Children.Add(itemsStack);
                cardGrid.Children.Add(contentStack);

                // Footer with card actions
                var footerGrid = new Grid
                {
                    Margin = new Thickness(0, 2.5, 0, 2.5),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // The footer takes row 2. Its star column holds the left icons and its auto column
                // sizes to the right-hand text actions.
                Grid.SetColumn(footerGrid, 0);
                Grid.SetRow(footerGrid, 2);
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var leftActions = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(leftActions, 0);
                Grid.SetColumn(leftActions, 0);

                var settingsButton = new StackLayout { Padding = new Thickness(10) };
                var settingsTap = new TapGestureRecognizer();
                settingsTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToSettingsCommand");
                settingsButton.GestureRecognizers.Add(settingsTap);
                var settingsIcon = new IconLabel();
                // The icon value is produced from a name string by the converter at build time.
                settingsIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_settings"));
                settingsIcon.FontSize = 22;
                settingsIcon.TextColor = Color.Gray;
                settingsIcon.HorizontalOptions = LayoutOptions.Center;
                settingsButton.Children.Add(settingsIcon);
                leftActions.Children.Add(settingsButton);

                // A 1-wide gray stack acts as a vertical divider; the vertical margin keeps it
                // shorter than the buttons.
                var leftSeparator = new StackLayout
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    WidthRequest = 1,
                    BackgroundColor = Color.Gray
                };
                leftActions.Children.Add(leftSeparator);

                var filterButton = new StackLayout { Padding = new Thickness(10) };
                var filterTap = new TapGestureRecognizer();
                // Each action is a padded StackLayout with a tap recognizer, not a Button. The
                // padding enlarges the tappable area around the icon.
                filterTap.SetBinding(TapGestureRecognizer.CommandProperty, "DisplayFiltersCommand");
                filterButton.GestureRecognizers.Add(filterTap);
                var filterIcon = new IconLabel();
                filterIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_filter_list"));
                filterIcon.FontSize = 22;
                filterIcon.TextColor = Color.Gray;
                filterIcon.HorizontalOptions = LayoutOptions.Center;
                filterButton.Children.Add(filterIcon);
                leftActions.Children.Add(filterButton);

                footerGrid.Children.Add(leftActions);

                var rightActions = new StackLayout
                {
                    Spacing = 10,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(rightActions, 1);
                Grid.SetRow(rightActions, 0);

                var refreshButton = new StackLayout { Padding = new Thickness(10) };
                var refreshTap = new TapGestureRecognizer();
                refreshTap.SetBinding(TapGestureRecognizer.CommandProperty, "RefreshCommand");
                // Tapping refresh always passes false as the command parameter.
                refreshTap.CommandParameter = false;
                refreshButton.GestureRecognizers.Add(refreshTap);
                // The text is a fixed literal, not bound.
                var refreshLabel = new Label
                {
                    Text = "REFRESH",
                    FontSize = 14,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Center
                };
                refreshButton.Children.Add(refreshLabel);
                rightActions.Children.Add(refreshButton);

                var mapSeparator = new StackLayout
                {
                    Margin = new Thickness(0, 8, 0, 8),
                    WidthRequest = 1,
                    BackgroundColor = Color.Gray
                };
                // The divider and the map action appear only when content is shown, while refresh
                // stays visible in every state.
                mapSeparator.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");
                rightActions.Children.Add(mapSeparator);

                var mapButton = new StackLayout();
                mapButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");
                mapButton.Padding = new Thickness(10);
                var mapTap = new TapGestureRecognizer();
                mapTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToSeeMapCommand");
                mapButton.GestureRecognizers.Add(mapTap);
                var mapLabel = new Label
                {
                    Text = "MAP",
                    FontSize = 14,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Center
                };
                mapButton.Children.Add(mapLabel);
                rightActions.Children.Add(mapButton);

                var listSeparator = new StackLayout
                {
                    Margin = new Thickness(0, 8, 0, 8),
                    WidthRequest = 1,
                    BackgroundColor = Color.Gray
                };
                // Hidden along with the list action, so no stray divider remains when content is
                // absent.
                listSeparator.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");
                rightActions.Children.Add(listSeparator);

                var listButton = new StackLayout();
                listButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");
                listButton.Padding = new Thickness(10);
                var listTap = new TapGestureRecognizer();
                listTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToSeeListCommand");
                listButton.GestureRecognizers.Add(listTap);
                var listLabel = new Label
                {
                    Text = "LIST",
                    FontSize = 14,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Center
                };
                listButton.Children.Add(listLabel);
                rightActions.Children.Add(listButton);

                footerGrid.Children.Add(rightActions);
                cardGrid.Children.Add(footerGrid);

                // The grid becomes the frame's only content, and the frame is the returned root.
                frame.Content = cardGrid;
                return frame;
            }

            /// <summary>
            /// Checks each entry of parentValues in order, then the application resources. The
            /// first match wins, so a key defined at several levels resolves to the innermost one.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // An entry counts if it is itself a ResourceDictionary or a VisualElement
                        // with a Resources dictionary. Any other object, or a null entry, is
                        // skipped.
                        var dictionary = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                        object value;
                        if (dictionary != null && dictionary.TryGetValue(key, out value))
                            return value;
                    }
                }

                object appValue;
                // The application fallback is used only when Application.Current and its resources
                // exist.
                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out appValue))
                    return appValue;

                // When no level defines the key, template loading stops with this exception rather
                // than returning null.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
