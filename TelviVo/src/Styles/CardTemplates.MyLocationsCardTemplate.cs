/*
 * Builds a card's view tree in code: a header image with a bound title, a body row, and a footer
 * with settings and "see more" tap targets, all wrapped in a shadowed frame. Every value comes
 * from bindings by property name, so the card's binding context must expose CardTitle,
 * CardMessage, CardIsLoading, ShowCardContent, DisplayedContentList, GoToSettingsCommand and
 * GoToSeeListCommand. The body row holds both a status area and an item list, and ShowCardContent
 * decides which one shows. Inside the status area, CardIsLoading picks the spinner or the message.
 * An "InvertBoolConverter" entry must exist in the application resources before the template is
 * loaded.
 */
using Xamarin.Forms;

namespace TelviVo.Styles {
    using System.Runtime.CompilerServices;
    using Xamarin.Forms.Xaml;
    using TelviVo.CustomControls;
    
    
    public partial class CardTemplates : global::Xamarin.Forms.ResourceDictionary {

        private sealed partial class MyLocationsCardTemplate {
            /// <summary>
            /// Builds and returns a new Frame on every call, so it can serve as a DataTemplate
            /// factory and each bound item gets its own set of views.
            /// </summary>
            internal object LoadDataTemplate() {
                var cardGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                // Three auto-height rows hold the header, the body and the footer, and a single
                // star column fills the card's width.
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var headerLayout = new StackLayout {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                Grid.SetRow(headerLayout, 0);
                Grid.SetColumn(headerLayout, 0);

                var headerRelativeLayout = new RelativeLayout();

                var headerImage = new Image {
                    Source = ImageSource.FromFile("Mobile_MyLocations.png"),
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 88
                };
                // Ties the image's width to its parent's width so the banner spans the card, while
                // HeightRequest fixes its height at 88 and AspectFill crops rather than distorts.
                RelativeLayout.SetWidthConstraint(headerImage, Constraint.RelativeToParent(parent => parent.Width));
                ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)headerRelativeLayout.Children).Add(headerImage);

                var titleLabel = new MultiLineLabel();
                titleLabel.SetBinding(Label.TextProperty, "CardTitle");
                // Limits the title to one line, and NoWrap below stops it flowing onto a second.
                titleLabel.SetValue(MultiLineLabel.LineCountProperty, 1);
                titleLabel.FontSize = 28;
                titleLabel.TextColor = Color.White;
                titleLabel.LineBreakMode = LineBreakMode.NoWrap;
                titleLabel.FontAttributes = FontAttributes.Bold;
                // Places the title by ratio of the parent's size: for a parent 300 wide and 88
                // tall, x = 300 * 0.3 = 90 and y = 88 * 0.4 = 35.2.
                RelativeLayout.SetXConstraint(titleLabel, Constraint.RelativeToParent(parent => parent.Width * 0.3));
                RelativeLayout.SetYConstraint(titleLabel, Constraint.RelativeToParent(parent => parent.Height * 0.4));
                ((System.Collections.Generic.ICollection<Xamarin.Forms.View>)headerRelativeLayout.Children).Add(titleLabel);

                headerLayout.Children.Add(headerRelativeLayout);
                cardGrid.Children.Add(headerLayout);

                var statusLayout = new StackLayout {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                // Shares row 1 with the item list added further down; the two opposite visibility
                // bindings keep them from showing at the same time.
                Grid.SetRow(statusLayout, 1);
                Grid.SetColumn(statusLayout, 0);

                // The lookup needs the resource key to be present and the cast needs the value to
                // be an IValueConverter, otherwise building the card fails here.
                var invertBoolConverter = (IValueConverter)Application.Current.Resources["InvertBoolConverter"];
                // Inverted, so the status area shows only while ShowCardContent is false, the
                // reverse of the list's binding.
                statusLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCardContent", converter: invertBoolConverter));

                var loadingIndicator = new ActivityIndicator {
                    Margin = new Thickness(0, 15, 0, 15),
                    Color = Color.Green
                };
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "CardIsLoading");
                // The spinner spins and is visible only while CardIsLoading is true.
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "CardIsLoading");
                statusLayout.Children.Add(loadingIndicator);

                var messageLabel = new Label { Margin = new Thickness(10, 15, 10, 15) };
                messageLabel.SetBinding(Label.TextProperty, "CardMessage");
                messageLabel.TextColor = Color.Gray;
                messageLabel.FontSize = 12;
                // Inverted, so the message appears only when loading has finished and never sits
                // beside the spinner.
                messageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CardIsLoading", converter: invertBoolConverter));
                statusLayout.Children.Add(messageLabel);

                cardGrid.Children.Add(statusLayout);

                var contentList = new ItemsStack();
                Grid.SetRow(contentList, 1);
                Grid.SetColumn(contentList, 0);
                contentList.SetBinding(ItemsStack.ItemsSourceProperty, "DisplayedContentList");
                // Item selection is turned off, so taps on rows cause no selection highlight.
                contentList.SetValue(ItemsStack.DisableSelectionProperty, true);
                contentList.BackgroundColor = Color.Transparent;
                contentList.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");
                // Passing the loader method as the factory means each item in DisplayedContentList
                // gets a fresh ModuleCardTemplate tree.
                contentList.SetValue(ItemsStack.ItemTemplateProperty, new DataTemplate(new TemplateLoaders.ModuleCardTemplate().LoadDataTemplate));
                cardGrid.Children.Add(contentList);

                var footerGrid = new Grid { Margin = new Thickness(0, 2.5, 0, 2.5) };
                Grid.SetRow(footerGrid, 2);
                Grid.SetColumn(footerGrid, 0);
                footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // Two equal 5* columns split the footer in half, with settings on the left and
                // "see more" on the right.
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

                var settingsLayout = new StackLayout {
                    Padding = new Thickness(10),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(settingsLayout, 0);
                Grid.SetColumn(settingsLayout, 0);

                var settingsTap = new TapGestureRecognizer();
                // The recognizer sits on the padded layout rather than the icon, so the 10-unit
                // padding enlarges the tap area.
                settingsTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToSettingsCommand");
                settingsLayout.GestureRecognizers.Add(settingsTap);

                var settingsIcon = new IconLabel();
                // Turns the icon name into the icon value through the converter once, when the
                // template is built.
                settingsIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_settings"));
                settingsIcon.FontSize = 22;
                settingsIcon.TextColor = Color.Gray;
                settingsIcon.HorizontalOptions = LayoutOptions.Start;
                settingsLayout.Children.Add(settingsIcon);

                footerGrid.Children.Add(settingsLayout);

                var seeMoreLayout = new StackLayout {
                    Padding = new Thickness(10),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(seeMoreLayout, 0);
                Grid.SetColumn(seeMoreLayout, 1);
                // "See more" is offered only while content is shown, but the settings button stays
                // visible in every state.
                seeMoreLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowCardContent");

                var seeMoreTap = new TapGestureRecognizer();
                seeMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToSeeListCommand");
                seeMoreLayout.GestureRecognizers.Add(seeMoreTap);

                var seeMoreLabel = new Label {
                    Text = "SEE MORE",
                    FontSize = 14,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.End
                };
                seeMoreLayout.Children.Add(seeMoreLabel);

                footerGrid.Children.Add(seeMoreLayout);
                cardGrid.Children.Add(footerGrid);

                // Zero padding lets the header image reach the frame's edges.
                var cardFrame = new Frame {
                    HasShadow = true,
                    OutlineColor = Color.Gray,
                    Padding = new Thickness(0)
                };
                cardFrame.Content = cardGrid;
                return cardFrame;
            }
        }
    }
}
