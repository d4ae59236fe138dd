/*
 * A Xamarin.Forms page that shows a question-and-answer form for many kinds of source record. Each
 * constructor loads the XAML, calls registerTapEvents, binds a QuestionAnswerViewModel built from
 * the given record, and sets the top bar title. The hazcon constructor gets its view model from
 * ServiceContainer, while every other constructor creates one directly. Two cleanup methods go
 * through the bound view model's Questions. They delete the local files of image and document
 * answers through the IMedia dependency service, clear the stored file names, and set the model's
 * wasFileDeletedFromDevice flag. The second method also clears the signature pad and saves
 * signature answers again.
 */
using SignaturePad.Forms;
using TelviVo.DataModel;
using TelviVo.DataModel.Enum;
using TelviVo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelviVo.Utils;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionAnswerPage : ContentPage
	{
		/// <summary>
		/// Resolves the view model with a key made of hazcon.version and hazcon.companyType joined
		/// by an underscore, so each version and company type pair can map to its own registration.
		/// hzClassification and location are passed along as extra arguments.
		/// </summary>
		public QuestionAnswerPage(hazcon hazcon, hazconClassification? hzClassification = null, location location = null)
		{
			// InitializeComponent must run first because it assigns the x:Name fields such as
			// TopBarTitle and signatureView, which later steps use.
			InitializeComponent();

            registerTapEvents();
            // With a null hazcon, the parameterless resolve is used and the title keeps whatever
            // the XAML gives it.
            if(hazcon != null)
            {
                BindingContext = ServiceContainer.ResolveView<QuestionAnswerViewModel>(hazcon.version + "_" + hazcon.companyType, hazcon, hzClassification, location);
                TopBarTitle.Text = hazcon.name;
            }
            else
            {
                BindingContext = ServiceContainer.ResolveView<QuestionAnswerViewModel>();
            }
        }
        /// <summary>
        /// From here on, each constructor creates the view model directly, without
        /// ServiceContainer, and titles the page with the record's name. The only exception is the
        /// project induction constructor.
        /// </summary>
        public QuestionAnswerPage(projectQuestionType type)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(type);
            TopBarTitle.Text = type.name;
        }
        public QuestionAnswerPage(vehicleQuestionType type)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(type);
            TopBarTitle.Text = type.name;
        }
        public QuestionAnswerPage(taskRiskAssessment type)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(type);
            TopBarTitle.Text = type.name;
        }
        public QuestionAnswerPage(employeeHazconDto type)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(type);
            TopBarTitle.Text = type.name;
        }
        public QuestionAnswerPage(projectInductionDto type)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(type);
            // Shows the code in brackets before the name. For example, inductionCode "IND-01" and
            // inductionName "Site Safety" give "[IND-01] Site Safety".
            TopBarTitle.Text = "[" + type.inductionCode + "] " + type.inductionName;
        }
        
		public QuestionAnswerPage(companyInductionDto dto)
		{
			InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(companyGenericDocumentDto dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(employeeGenericDocumentDto dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(employeeTypeInductionDto dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(companyTypeInductionDto dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(dailySignInTemplateTypeInduction dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(companyTypeTakeHomeDocumentDto dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(dailySignInTemplateTypeTakeHomeDocument dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(companyTypeReviewableDocumentDto dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(dailySignInTemplateTypeReviewableDocument dto)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(dto);
            TopBarTitle.Text = dto.name;
        }

        public QuestionAnswerPage(projectReviewableDocumentDto type)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(type);
            TopBarTitle.Text = type.name;
        }

        public QuestionAnswerPage(employeeReviewableDocumentDto document)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(document);
            TopBarTitle.Text = document.name;
        }

        public QuestionAnswerPage(employeeTypeReviewableDocumentDto document)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(document);
            TopBarTitle.Text = document.name;
        }

        public QuestionAnswerPage(employeeTypeTakeHomeDocumentDto document)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(document);
            TopBarTitle.Text = document.name;
        }

        public QuestionAnswerPage(companyTakeHomeDocumentDto document)
        {
            InitializeComponent();

            registerTapEvents();
            BindingContext = new QuestionAnswerViewModel(document);
            TopBarTitle.Text = document.name;
        }

        /// <summary>
        /// Does nothing unless BindingContext is a QuestionAnswerViewModel.
        /// </summary>
        public void tempDeleteFiles()
        {
            QuestionAnswerViewModel model = BindingContext as QuestionAnswerViewModel;
            if (model != null)
            {
                // The flag is set before the loop, so it becomes true even when no answer holds a
                // file.
                model.wasFileDeletedFromDevice = true;
                foreach (QuestionAnswerDto dto in model.Questions)
                {
                    // Because && binds tighter than ||, this check admits every image answer, but
                    // document answers only when they have a file name. Each deletion asks the
                    // dependency service for a new IMedia instance.
                    if (dto.type == questionAnswerType.image || dto.type == questionAnswerType.document && !string.IsNullOrEmpty(dto.imageFileName))
                    {
                        //delete  file
                        SiteToolsApp.DependencyServiceObj.Get<IMedia>(DependencyFetchTarget.NewInstance)
                            .deleteFile(dto.imageFileName);

                        // Clears the name after deleting, so the answer no longer refers to the
                        // removed file. The attached document's name is also cleared when a
                        // documentDto is present.
                        dto.imageFileName = null;
                        if (dto.documentDto != null)
                        {
                            dto.documentDto.name = null;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Uses the same file deletion as tempDeleteFiles, except it leaves documentDto.name
        /// unchanged. It also handles signature answers.
        /// </summary>
        public void tempDeleteSignatureImage()
        {
            QuestionAnswerViewModel model = BindingContext as QuestionAnswerViewModel;
            if (model != null)
            {
                model.wasFileDeletedFromDevice = true;
                foreach (QuestionAnswerDto dto in model.Questions)
                {
                    if (dto.type == questionAnswerType.image ||
                        dto.type == questionAnswerType.document &&
                        !string.IsNullOrEmpty(dto.imageFileName))
                    {
                        //delete  file
                        SiteToolsApp.DependencyServiceObj.Get<IMedia>(DependencyFetchTarget.NewInstance)
                            .deleteFile(dto.imageFileName);

                        dto.imageFileName = null;
                    }

                    // This is a separate check from the file branch above, so a signature answer
                    // is never sent to deleteFile here. Every signature answer clears the page's
                    // single signatureView and then calls saveToImageFile with a new IMedia
                    // instance, so with several signature answers the same pad is cleared once for
                    // each.
                    if (dto.type == questionAnswerType.signature)
                    {
                        signatureView.Clear();
                        dto.saveToImageFile(SiteToolsApp.DependencyServiceObj.Get<IMedia>(DependencyFetchTarget
                            .NewInstance));
                    }
                }
            }
        }
    }
}
