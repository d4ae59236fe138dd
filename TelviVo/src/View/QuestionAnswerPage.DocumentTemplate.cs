/*
 * Builds the item template for a list of documents, where each item is a framed card with a remove
 * header, a thumbnail and a comment button. Command and image bindings without an explicit source
 * resolve against each item's own binding context. The corner radius is the exception: it is read
 * from the context of the list view passed in. Tapping the image and tapping the comment button
 * both invoke the same comment command.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.CustomControls;
using TelviVo.DataModel;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel;
using TelviVo.ViewModel.ValueConverters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        private DataTemplate CreateDocumentTemplate(Xamarin.Forms.View documentList)
        {
            // The factory lambda runs each time the template is instantiated, so every item gets
            // its own controls and tap recognizers rather than sharing one set.
            return new DataTemplate(() =>
            {
                var removeLabel = new Label
                {
                    Text = "Remove Document",
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                var removeIcon = new IconLabel
                {
                    FontSize = 22d,
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                removeIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_highlight_off"));
                var showHideRemove = new TapGestureRecognizer();
                // The command path is resolved on the item's binding context, which the icon
                // inherits through the header and frame. Tapping the icon invokes that item's
                // remove command.
                showHideRemove.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveDocumentCommand");
                removeIcon.GestureRecognizers.Add(showHideRemove);

                var headerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                headerLayout.Children.Add(removeLabel);
                headerLayout.Children.Add(removeIcon);

                var documentImage = new Image
                {
                    HeightRequest = 100d,
                    WidthRequest = 100d,
                    MinimumHeightRequest = 100d,
                    MinimumWidthRequest = 100d
                };
                // The image's width and height requests and minimums are all 100, so the thumbnail
                // is sized as a fixed square.
                documentImage.SetBinding(Image.SourceProperty, "DocumentSource");
                var imageTap = new TapGestureRecognizer();
                // Tapping the thumbnail invokes the same command as the green button below it, so
                // either one opens the comment action.
                imageTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddDocumentCommentCommand");
                documentImage.GestureRecognizers.Add(imageTap);

                var imageLayout = new StackLayout
                {
                    Margin = new Thickness(0d, 25d, 0d, 25d),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Rotation = 0d
                };
                imageLayout.Children.Add(documentImage);

                var commentButton = new BorderedStackLayout
                {
                    Margin = new Thickness(0d, 10d, 0d, 0d),
                    VerticalOptions = LayoutOptions.End,
                    Padding = new Thickness(5d),
                    BackgroundColor = Color.Green
                };
                // These four bindings take the list view as their source, so the radius comes from
                // the page-level context and not the item. All four corners share one value, which
                // keeps the button's rounding uniform.
                commentButton.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
                commentButton.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
                commentButton.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
                commentButton.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
                var commentTap = new TapGestureRecognizer();
                commentTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddDocumentCommentCommand");
                commentButton.GestureRecognizers.Add(commentTap);

                var commentLabel = new MultiLineLabel
                {
                    Text = "Add Comment",
                    FontSize = 12d,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                commentLabel.SetValue(MultiLineLabel.LineCountProperty, 2);
                // When the item's HasComments value matches "true", the setter below replaces the
                // label text. When it stops matching, the trigger restores the original "Add
                // Comment" text.
                var hasCommentsTrigger = new DataTrigger(typeof(MultiLineLabel))
                {
                    Binding = new Binding("HasComments"),
                    Value = "true"
                };
                hasCommentsTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = "Modify Comment"
                });
                commentLabel.Triggers.Add(hasCommentsTrigger);
                commentButton.Children.Add(commentLabel);

                // The children stack vertically in the order they are added: the remove header,
                // then the image, then the comment button.
                var contentLayout = new StackLayout();
                contentLayout.Children.Add(headerLayout);
                contentLayout.Children.Add(imageLayout);
                contentLayout.Children.Add(commentButton);

                return new Frame
                {
                    Margin = new Thickness(5d),
                    Content = contentLayout
                };
            });
        }
    }
}
