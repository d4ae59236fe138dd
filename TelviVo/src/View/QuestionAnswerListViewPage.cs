/*
 * Builds the visual tree for one answer-document item in code rather than XAML. The result is a
 * frame holding a header with a remove icon, a tappable document image, and a green, rounded
 * comment box. Bindings without an explicit source use the binding context the returned frame
 * inherits, so each item reads its own commands, image source and comment state. Only the comment
 * box's corner radii are bound to the documentList view passed in, which is the method's only use
 * of that argument.
 */
namespace TelviVo.View
{
    using TelviVo.CustomControls;
    using Xamarin.Forms;

    /// <summary>
    /// Represents the questions answer list view page.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ContentPage" />
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        /// <summary>
        /// Creates the item view of an answer document.
        /// </summary>
        /// <returns>The root frame of the item.</returns>
        private object LoadDocumentTemplate(Xamarin.Forms.View documentList)
        {
            // The frame is the item's root and is returned as object, so callers receive the whole
            // item tree through this single value.
            Frame frame = new Frame();
            frame.Margin = new Thickness(5.0);
            StackLayout outerLayout = new StackLayout();

            StackLayout headerLayout = new StackLayout();
            headerLayout.Orientation = StackOrientation.Horizontal;
            Label removeLabel = new Label();
            removeLabel.Text = "Remove Document";
            // StartAndExpand on the label and EndAndExpand on the icon push them to opposite ends
            // of the horizontal header.
            removeLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            headerLayout.Children.Add(removeLabel);

            IconLabel removeIcon = new IconLabel();
            // The icon name goes through MaterialIconsConverter first, so IconProperty receives
            // the converted value rather than the raw name.
            removeIcon.SetValue(IconLabel.IconProperty, new MaterialIconsConverter().ConvertFromInvariantString("ic_highlight_off"));
            removeIcon.FontSize = 22;
            removeIcon.TextColor = Color.Gray;
            removeIcon.HorizontalOptions = LayoutOptions.EndAndExpand;
            TapGestureRecognizer showHideRemove = new TapGestureRecognizer();
            // Tapping the icon runs RemoveDocumentCommand from the item's own binding context.
            showHideRemove.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveDocumentCommand");
            removeIcon.GestureRecognizers.Add(showHideRemove);
            headerLayout.Children.Add(removeIcon);
            outerLayout.Children.Add(headerLayout);

            StackLayout imageLayout = new StackLayout();
            imageLayout.Margin = new Thickness(0, 25, 0, 25);
            imageLayout.HorizontalOptions = LayoutOptions.Center;
            imageLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
            imageLayout.Rotation = 0d;
            Image documentImage = new Image();
            documentImage.SetBinding(Image.SourceProperty, "DocumentSource");
            // Both the requested and the minimum sizes are set to 100, which asks the layout not
            // to shrink the thumbnail below 100 by 100.
            documentImage.HeightRequest = 100;
            documentImage.WidthRequest = 100;
            documentImage.MinimumHeightRequest = 100;
            documentImage.MinimumWidthRequest = 100;
            TapGestureRecognizer imageTapGestureRecognizer = new TapGestureRecognizer();
            // The image and the comment box both bind to AddDocumentCommentCommand, so tapping
            // either one runs the same command.
            imageTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "AddDocumentCommentCommand");
            documentImage.GestureRecognizers.Add(imageTapGestureRecognizer);
            imageLayout.Children.Add(documentImage);
            outerLayout.Children.Add(imageLayout);

            BorderedStackLayout commentLayout = new BorderedStackLayout();
            commentLayout.Margin = new Thickness(0, 10, 0, 0);
            commentLayout.VerticalOptions = LayoutOptions.End;
            commentLayout.Padding = new Thickness(5.0);
            commentLayout.BackgroundColor = Color.Green;
            // All four corners read one value. Because the source is documentList, the path
            // resolves to CornerRadius on that view's BindingContext, not on the item's.
            commentLayout.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
            commentLayout.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
            commentLayout.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
            commentLayout.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: documentList));
            TapGestureRecognizer commentTapGestureRecognizer = new TapGestureRecognizer();
            commentTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "AddDocumentCommentCommand");
            commentLayout.GestureRecognizers.Add(commentTapGestureRecognizer);

            MultiLineLabel commentLabel = new MultiLineLabel();
            commentLabel.Text = "Add Comment";
            commentLabel.SetValue(MultiLineLabel.LineCountProperty, 2);
            commentLabel.FontSize = 12;
            commentLabel.TextColor = Color.White;
            commentLabel.HorizontalOptions = LayoutOptions.Center;
            commentLabel.LineBreakMode = LineBreakMode.TailTruncation;

            // Whenever the bound HasComments value matches the trigger's Value, the text becomes
            // "Modify Comment". When it stops matching, the label returns to the "Add Comment"
            // text set above.
            DataTrigger hasCommentsTrigger = new DataTrigger(typeof(MultiLineLabel));
            hasCommentsTrigger.Binding = new Binding("HasComments");
            hasCommentsTrigger.Value = "true";
            Setter modifyCommentSetter = new Setter();
            modifyCommentSetter.Property = Label.TextProperty;
            modifyCommentSetter.Value = "Modify Comment";
            hasCommentsTrigger.Setters.Add(modifyCommentSetter);
            commentLabel.Triggers.Add(hasCommentsTrigger);

            commentLayout.Children.Add(commentLabel);
            outerLayout.Children.Add(commentLayout);
            // The frame's content is assigned only after every child has been added, so the
            // returned frame already holds the complete tree.
            frame.Content = outerLayout;
            return frame;
        }
    }
}
