/*
 * Fills the page resources with one answer template per question-type key after the XAML loads,
 * then gives the question group list its item template. Some entries are templates built at once,
 * while others wrap a factory method that runs once for each shown item.
 */
using System.Runtime.CompilerServices;
using Unity;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using TelviVo.CustomControls;
using TelviVo.SQLiteAccess;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        public QuestionAnswerListViewPage()
        {
            // This must run first: questionGroupList and the XAML templates in Resources only
            // exist once it has run, and adding a key that is already present throws.
            InitializeComponent();
            // Sets the back button title shown on pages pushed above this one, not here.
            NavigationPage.SetBackButtonTitle(this, "");

            // Each question row picks its answer template from these keys by question type
            // (ItemTemplateScope.QuestionItemTemplate); the two XAML templates are in Resources already.
            Resources.Add("ExternalLinkTemplate", CreateLinkHelpTextTemplate());
            // LoadDataTemplate runs once here and its result is stored as it is.
            Resources.Add("EmailTemplate", LoadDataTemplate());
            Resources.Add("TextTemplate", CreateTextQuestionTemplate());
            Resources.Add("TextAreaTemplate", new DataTemplate(LoadTextQuestionTemplate));
            Resources.Add("NumericTemplate", new DataTemplate(LoadNumericAnswerTemplate));
            Resources.Add("DateTemplate", new DataTemplate(CreateDateTimePickerTemplate));
            Resources.Add("TimeTemplate", new DataTemplate(CreateTimeAnswerTemplate));
            Resources.Add("ImageListItemTemplate", CreateImageListItemTemplate());
            Resources.Add("DropDownTemplate", new DataTemplate(CreateDropDownListView));
            Resources.Add("RadioButtonTemplate", new DataTemplate(CreateRadioListView));
            Resources.Add("MultiSelectCheckboxesTemplate", new DataTemplate(CreateSelectableListView));
            Resources.Add("PhoneTemplate", CreatePhoneNumberQuestionTemplate());
            Resources.Add("SignatureTemplate", new DataTemplate(LoadSignatureTemplate));
            Resources.Add("UserGroupTemplate", CreateUserGroupTemplate());
            // The section template gets root set to this page, so its factory can use the page's
            // members.
            Resources.Add("FileTemplate", new DataTemplate(new FindDocumentSectionTemplate { root = this }.LoadDataTemplate));
            questionGroupList.SetValue(ItemsStack.ItemTemplateProperty, CreateQuestionGroupTemplate());
        }
    }
}
