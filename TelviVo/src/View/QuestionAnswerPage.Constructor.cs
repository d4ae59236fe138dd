/*
 * Picks the answer view's item template from the type of the question it is bound to, and keeps
 * that template in step as the page moves between questions. In the constructor, a change of
 * binding context on answerView makes CreateQuestionTemplate choose a template, and a coming
 * change on its parent clears the old one first. CreateQuestionTemplate switches on the question
 * type, and for select questions also on the display type, returning null when nothing matches. A
 * "resetscroll" message sent by QuestionAnswerPageVM scrolls the question container back to the
 * top.
 */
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
            // The handlers below use answerView and questionContainer, which are set when
            // InitializeComponent loads the XAML, so it has to run first.
            InitializeComponent();
            // The answer view follows the current question, so its template is picked again
            // each time the page model moves to another question.
            answerView.BindingContextChanged += (sender, e) => answerView.ItemTemplate = CreateQuestionTemplate(answerView.BindingContext as SurveyInstanceQuestionVM);
            // The old answer view goes before the next question reaches it: bound to a question of
            // another type, its two-way bindings would write into that question.
            answerView.Parent.PropertyChanging += (sender, e) =>
            {
                // PropertyChanging fires before the new value is applied, so the template is
                // cleared while the old question is still bound. Changes to other properties of
                // the parent leave the template alone.
                if (e.PropertyName == BindingContextProperty.PropertyName)
                {
                    answerView.ItemTemplate = null;
                }
            };
            // Passing false jumps straight to the top with no animation. The returned task is not
            // awaited.
            MessagingCenter.Subscribe<QuestionAnswerPageVM>(this, "resetscroll", sender => questionContainer.ScrollToAsync(0, 0, false));
        }
        #endregion

        #region Templates
        /// <summary>
        /// Picks the answer template by question type. Geo location questions are filled from the
        /// device position and sub-survey questions by the questions they add, so neither has one.
        /// </summary>
        private DataTemplate CreateQuestionTemplate(SurveyInstanceQuestionVM question)
        {
            // The question is null when the binding context is null or is not a
            // SurveyInstanceQuestionVM. A null question type falls through to default, which gives
            // no template.
            switch (question?.QuestionType)
            {
                case QuestionType.Text:
                case QuestionType.Email:
                    // Text and Email return the same resource instance every time, while most
                    // other cases build a new DataTemplate on each call.
                    return (DataTemplate)Resources["TextQuestionTemplate"];
                case QuestionType.TextArea:
                    return CreateTextAnswerTemplate();
                case QuestionType.Numeric:
                    return new DataTemplate(CreateNumericAnswerView);
                case QuestionType.Date:
                case QuestionType.DateTime:
                    return new DataTemplate(CreateDateTimeTemplateContent);
                case QuestionType.Time:
                    return CreateDateTimeTemplate();
                case QuestionType.Select:
                    // Only the three display types below are handled for select questions. Any
                    // other display type returns null.
                    switch (question.QuestionDisplayType)
                    {
                        case QuestionDisplayType.DropdownBox:
                            // A new helper is made on each call and holds this page in root. Its
                            // LoadDataTemplate runs each time the template creates content.
                            return new DataTemplate(new DropDownListTemplate { root = this }.LoadDataTemplate);
                        case QuestionDisplayType.RadioButtons:
                            return new DataTemplate(new RadioListTemplate { root = this }.LoadDataTemplate);
                        case QuestionDisplayType.MultiSelectCheckboxes:
                            return new DataTemplate(new SelectionListTemplate { root = this }.LoadDataTemplate);
                        default:
                            return null;
                    }
                case QuestionType.Image:
                    return new DataTemplate(CreateImageAnswerView);
                case QuestionType.Phone:
                    return CreatePhoneNumberQuestionTemplate();
                case QuestionType.Signature:
                    return new DataTemplate(LoadSignatureTemplate);
                case QuestionType.ExternalLink:
                    return CreateLinkTemplate();
                case QuestionType.UserGroup:
                    return CreateUserGroupTemplate();
                case QuestionType.WorkOrder:
                    return new DataTemplate(LoadDataTemplate);
                case QuestionType.File:
                    return new DataTemplate(new DocumentQuestionTemplate { root = this }.LoadDataTemplate);
                default:
                    // Any question type not listed above gets null, so the answer view shows no
                    // item template.
                    return null;
            }
        }

        /// <summary>
        /// Builds a template that shows each item as centered 10-point red text inside a
        /// StackLayout.
        /// </summary>
        private static DataTemplate CreateMessageTemplate()
        {
            return new DataTemplate(() =>
            {
                var messageLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 10,
                    TextColor = Color.Red
                };
                // The path "." binds to the item itself, so the bound item is the message text.
                messageLabel.SetBinding(Label.TextProperty, new Binding("."));

                var messageLayout = new StackLayout();
                messageLayout.Children.Add(messageLabel);
                return messageLayout;
            });
        }
        #endregion
    }
}
