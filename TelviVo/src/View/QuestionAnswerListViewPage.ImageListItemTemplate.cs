/*
 * Builds the data template for one image entry in the page's image list: a framed card with a
 * remove row, the image itself and a tappable comment bar, stacked top to bottom. Most bindings
 * resolve against each item's own binding context (commands, image source, rotation, comment
 * state, visibility). The comment bar's corner radius comes from the binding context of the page
 * element named "imageList", so every card shares that one value.
 */
using TelviVo.CustomControls;
using Xamarin.Forms;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        private DataTemplate CreateImageListItemTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // controls and gesture recognizers rather than sharing instances.
            return new DataTemplate(() =>
            {
                // Row with the option to remove the image
                Label removeLabel = new Label
                {
                    Text = "Remove Image",
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                // Only the icon gets this recognizer, so tapping the "Remove Image" text does
                // nothing.
                TapGestureRecognizer showHideRemove = new TapGestureRecognizer();
                showHideRemove.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveImageCommand");

                IconLabel removeIcon = new IconLabel
                {
                    FontSize = 22,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // The icon glyph is resolved from its name through the converter, the same path a
                // XAML attribute value would take.
                removeIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_highlight_off"));
                removeIcon.GestureRecognizers.Add(showHideRemove);

                StackLayout removeRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                removeRow.Children.Add(removeLabel);
                removeRow.Children.Add(removeIcon);

                // The image itself
                TapGestureRecognizer imageTap = new TapGestureRecognizer();
                // The image and the comment bar both invoke AddImageCommentCommand, so tapping
                // either opens the same comment action.
                imageTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddImageCommentCommand");

                Image image = new Image();
                image.SetBinding(Image.SourceProperty, "ImageSource");
                image.GestureRecognizers.Add(imageTap);

                StackLayout imageContainer = new StackLayout
                {
                    Margin = new Thickness(0, 25),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Rotation is bound on the wrapping layout, not the image, so the image turns
                // together with its container.
                imageContainer.SetBinding(VisualElement.RotationProperty, "ImageRotation");
                imageContainer.Children.Add(image);

                // Comment bar
                object imageListReference = this.FindByName<object>("imageList");

                BorderedStackLayout commentContainer = new BorderedStackLayout
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    VerticalOptions = LayoutOptions.End,
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Green
                };
                // The source is the named list element, so the path reads CornerRadius from that
                // element's binding context instead of the item's; all four corners use the same
                // value.
                commentContainer.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageListReference));
                commentContainer.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageListReference));
                commentContainer.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageListReference));
                commentContainer.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageListReference));

                TapGestureRecognizer commentTap = new TapGestureRecognizer();
                commentTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddImageCommentCommand");
                commentContainer.GestureRecognizers.Add(commentTap);

                MultiLineLabel comment = new MultiLineLabel
                {
                    Text = "Add Comment",
                    FontSize = 12,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Limits the comment text to two lines; anything longer is cut at the end because
                // of the tail truncation mode.
                comment.SetValue(MultiLineLabel.LineCountProperty, 2);

                // While HasComments matches the trigger value, the label reads "Modify Comment"
                // instead of "Add Comment"; otherwise the default text returns.
                DataTrigger hasCommentsTrigger = new DataTrigger(typeof(MultiLineLabel))
                {
                    Binding = new Binding("HasComments"),
                    Value = "true"
                };
                hasCommentsTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Modify Comment" });
                comment.Triggers.Add(hasCommentsTrigger);

                commentContainer.Children.Add(comment);

                // Child order sets the vertical order on screen: remove row, then image, then
                // comment bar.
                StackLayout content = new StackLayout();
                content.Children.Add(removeRow);
                content.Children.Add(imageContainer);
                content.Children.Add(commentContainer);

                Frame container = new Frame
                {
                    Margin = new Thickness(5),
                    Content = content
                };
                // When ShowHideImageContainer is false, the whole card, including its remove and
                // comment controls, is hidden.
                container.SetBinding(VisualElement.IsVisibleProperty, "ShowHideImageContainer");

                return container;
            });
        }
    }
}
