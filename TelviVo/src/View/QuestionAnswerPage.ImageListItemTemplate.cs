/*
 * Builds the per-item view for a list of question images: a framed card with a remove row, the
 * image itself and a comment strip. The factory lambda passed to the DataTemplate runs for each
 * item the list realizes, creating fresh controls each time. Text, image, rotation and tap
 * commands bind by property name to that item's binding context. The comment strip's corner radii
 * instead bind to the BindingContext of the list view passed in, so every card shares one radius
 * value. Controls are captured in locals while the tree is built, and their bindings are attached
 * once the whole Frame exists.
 */
using Unity;
using SignaturePad.Forms;
using TelviVo.CustomControls;
using TelviVo.DataModel;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel;
using TelviVo.ViewModel.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        /// <summary>
        /// imageList is used only as the explicit binding source for CornerRadius, so the caller
        /// should pass the view whose BindingContext exposes that property.
        /// </summary>
        private DataTemplate CreateQuestionImageTemplate(Xamarin.Forms.View imageList)
        {
            // One converter instance is shared by every card this template produces; it is used
            // only to turn the icon name into the value IconProperty takes.
            var theMaterialConvert = new MaterialIconsConverter();
            // Everything is constructed inside the lambda so that each item gets its own control
            // tree.
            return new DataTemplate((() =>
            {
                // These locals are assigned through assignment expressions inside the initializer,
                // so bindings can be set on nested controls afterwards without walking the tree.
                Label labelRemoveImage;
                IconLabel removeImageIcon;
                MultiLineLabel imageComment;
                StackLayout imageLayout;
                Image questionImage;
                BorderedStackLayout commentLayout;
                TapGestureRecognizer removeImageTap;
                TapGestureRecognizer imageTap;
                TapGestureRecognizer commentTap;
                var framLayout = new Frame
                {
                    Margin = 5,
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new StackLayout
                            {
                                // The label expands from the start and the icon toward the end,
                                // which pushes them to opposite edges of the row.
                                Orientation = StackOrientation.Horizontal,
                                Children =
                                {
                                  (labelRemoveImage = new Label
                                  {
                                      Text= "Remove Image",
                                      HorizontalOptions = LayoutOptions.StartAndExpand,
                                  }),
                                  (removeImageIcon = new IconLabel
                                    {
                                        FontSize = 22,
                                        TextColor = Color.Gray,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        GestureRecognizers =
                                        {
                                            (removeImageTap = new TapGestureRecognizer())
                                        }
                                    })
                                }
                            },
                            (imageLayout = new StackLayout
                            {
                                Margin= new Thickness(0,25,0,25),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Children =
                                {
                                    (questionImage = new Image
                                    {
                                        GestureRecognizers =
                                        {
                                            (imageTap = new TapGestureRecognizer())
                                        }
                                    })
                                }
                            }),
                            (commentLayout = new BorderedStackLayout
                            {
                                Margin = new Thickness(0,10,0,0),
                                VerticalOptions = LayoutOptions.End,
                                Padding= 5,
                                BackgroundColor = Color.Green,
                                GestureRecognizers =
                                {
                                    (commentTap = new TapGestureRecognizer())
                                },
                                Children =
                                {
                                    (imageComment = new MultiLineLabel
                                    {
                                        Text = "Add Comment",
                                        LineCount = 2,
                                        FontSize = 12,
                                        TextColor = Color.White,
                                        HorizontalOptions = LayoutOptions.Center,
                                        LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation,
                                        Triggers =
                                        {
                                            new DataTrigger(typeof(MultiLineLabel))
                                            {
                                                // When the item's HasComments matches the trigger
                                                // value, the placeholder "Add Comment" is replaced
                                                // by "Modify Comment". Otherwise the text set above
                                                // stays.
                                                Binding = new Binding("HasComments"),
                                                Value = "true",
                                                Setters =
                                                {
                                                    new Setter
                                                    {
                                                        Property = Label.TextProperty,
                                                        Value = "Modify Comment"
                                                    }
                                                }
                                            }
                                        }
                                    })
                                }
                            })
                            }

                    }
                };
                // The icon is set from the converted name rather than from the raw string.
                removeImageIcon.SetValue(IconLabel.IconProperty, theMaterialConvert.ConvertFromInvariantString("ic_highlight_off"));
                removeImageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("RemoveImageCommand"));
                // Rotation is applied to the layout that wraps the image, so the whole image area
                // turns. For example, an ImageRotation of 90 gives a quarter turn clockwise.
                imageLayout.SetBinding(VisualElement.RotationProperty, new Binding("ImageRotation"));
                questionImage.SetBinding(Image.SourceProperty, new Binding("ImageSource"));
                // Tapping the image runs the same item command as tapping the comment strip below,
                // so both open the same comment action.
                imageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AddImageCommentCommand"));
                // Because of the explicit source, these four bindings read the list's context and
                // not the item's. If that context has no CornerRadius, the radii keep their
                // defaults.
                commentLayout.SetBinding(BorderedStackLayout.TopLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageList));
                commentLayout.SetBinding(BorderedStackLayout.BottomLeftCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageList));
                commentLayout.SetBinding(BorderedStackLayout.TopRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageList));
                commentLayout.SetBinding(BorderedStackLayout.BottomRightCornerRadiusProperty, new Binding("BindingContext.CornerRadius", source: imageList));
                commentTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AddImageCommentCommand"));
                // The Frame is the root view returned for this item.
                return framLayout;
            }));
        }
    }
}
