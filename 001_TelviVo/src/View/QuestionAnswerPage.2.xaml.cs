using TelviVo.AttachedProperties;
using TelviVo.CustomControls;
using TelviVo.DataModel;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionAnswerPage : ContentPage
    {
        #region Constructor
        public QuestionAnswerPage()
        {
            InitializeComponent();
        }
        #endregion

        #region Templates
        private static DataTemplate CreateMessageTemplate()
        {
            // The factory runs once per item, so every message gets its own label and stack
            // instead of a shared view.
            return new DataTemplate(() =>
            {
                var messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // Path "." binds to the bound item itself rather than to a property of it, so each
                // message is shown directly.
                messageLabel.SetBinding(Label.TextProperty, new Binding("."));

                var messageLayout = new StackLayout();
                messageLayout.Children.Add(messageLabel);
                return messageLayout;
            });
        }
        #endregion
    }
}
