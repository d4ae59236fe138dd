/*
 * Builds the question page in code after loading its XAML, showing each list item as a small
 * centred red label bound to the item itself.
 */
using TelviVo.AttachedProperties;
using TelviVo.CustomControls;
using TelviVo.DataModel.DomainClasses.SiteMonitor;
using TelviVo.DataModel.Enum;
using TelviVo.ViewModel.Services;
using TelviVo.ViewModel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    public partial class QuestionAnswerPage : ContentPage
    {
        #region Declarations
        public QuestionAnswerPage()
        {
            // Must run first, because it creates the XAML-named elements such as startStackLayout
            // and questionListView that the next lines use.
            InitializeComponent();
            this.Title = "Question";
            startStackLayout.Orientation = StackOrientation.Vertical;
            // The factory runs once for each cell the list creates, so each row gets its own
            // label.
            questionListView.ItemTemplate = new DataTemplate(() =>
            {
                Label lblQuestionTitle = new Label
                {
                    XAlign = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // The path "." binds to the row's whole item, not to one of its properties.
                lblQuestionTitle.SetBinding(Label.TextProperty, new Binding("."));

                return new StackLayout
                {
                    Children =
                    {
                        lblQuestionTitle
                    }
                };
            });
        }
        #endregion
    }
}
