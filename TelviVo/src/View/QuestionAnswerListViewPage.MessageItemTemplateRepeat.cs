/*
 * Builds a Xamarin.Forms item template in which every item appears as a small, centered red label
 * wrapped in a stack layout.
 */
#pragma warning disable 1591

namespace TelviVo.View {
    
    
    /// <summary>
    /// QuestionAnswerListViewPage
    /// </summary>
    public partial class QuestionAnswerListViewPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// The template's lambda runs once for each displayed item, so each item gets its own label
        /// and layout instead of sharing one.
        /// </summary>
        private static global::Xamarin.Forms.DataTemplate CreateMessageItemTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                global::Xamarin.Forms.Label messageLabel = new global::Xamarin.Forms.Label {
                    HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                    FontSize = 10,
                    TextColor = global::Xamarin.Forms.Color.Red
                };
                // The path "." binds Text to the whole binding context, so each item is shown as
                // its own value.
                messageLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, ".");
                global::Xamarin.Forms.StackLayout itemLayout = new global::Xamarin.Forms.StackLayout();
                itemLayout.Children.Add(messageLabel);
                return itemLayout;
            });
        }
    }
}
#pragma warning restore 1591
