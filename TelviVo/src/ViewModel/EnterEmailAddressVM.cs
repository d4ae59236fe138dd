/*
 * Gathers email recipients and share options in a modal and returns them as an EmailInstanceDTO.
 * Addresses come either from typed input via AddCommand or from the contacts service via
 * LookupContactCommand, and each becomes a list item with a unique id and its own remove command.
 * The config constructor seeds the include flags from a ShareInstanceConfig. Orientation messages
 * from the page update IsLandscape until CleanupPage unsubscribes. Accept requires at least one
 * recipient; cancel prompts only when the list is not empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Services;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class EnterEmailAddressVM : ModalViewModelBase<EmailInstanceDTO>
    {
        #region Private Fields

        private ObservableCollection<EmailAddressListItem> _emailAddresses; 
        private string _address; 
        private string _subject; 
        private bool _isLandscape; 
        private bool _showAddressBook;

        #endregion

        #region Constructors

        public EnterEmailAddressVM()
        {
            _contactService = DependencyService.Get<IUserContactsService>();
            // The address book check runs on a background thread, so blocking on Result does not
            // hold the UI thread; a missing service yields false.
            Task.Run(() => { ShowAddressBook = _contactService?.CanAccessAddressBook().Result ?? false; });
            EmailAddresses = new ObservableCollection<EmailAddressListItem>();

            AddCommand = new Command(Add);
            SetExportFormatCommand = new Command<bool>(SetExportFormat);
            LookupContactCommand = new Command(LookupContact);

            //Respond to device orientation changes.
            MessagingCenter.Subscribe<View.EnterEmailAddressPage, DeviceOrientations>(this, "EnterEmailAddressPage:DeviceOrientationChanged", OnDeviceOrientationChanged);
        }

        /// <summary>
        /// Chains to the default constructor so the service, list, commands and orientation
        /// subscription exist before the config is applied. ShareConfig is read directly, so a null
        /// config would throw here.
        /// </summary>
        public EnterEmailAddressVM(ShareInstanceConfig config, string pageTitle, string okButtonText = "Ok", string cancelButtonText = "Cancel") : this()
        {
            ModalTitle = pageTitle;
            AcceptModalButtonText = okButtonText;
            CancelModalButtonText = cancelButtonText;
            ShareConfig = config;
            // The "Require" flags only set the initial checkbox values; the user can still change
            // them afterwards.
            IncludeImages = ShareConfig.RequireIncludeImages;
            IncludeScoring = ShareConfig.RequireIncludeScoring;
            // The include options panel appears when either images or scoring is configured to be
            // shown.
            ShowIncludeOptions = ShareConfig.ShowIncludeImages || ShareConfig.ShowIncludeScoring;
            IncludeConditionCalculation = ShareConfig.IncludeConditionCalculation;
            ShowIncludeConditionCalculation = ShareConfig.ShowIncludeConditionCalculation;
        }

        #endregion

        #region Commands

        public ICommand AddCommand { get; protected set; } 
        public ICommand SetExportFormatCommand { get; protected set; }
        public ICommand LookupContactCommand { get; protected set; }

        #endregion

        #region Public Properties

        public ObservableCollection<EmailAddressListItem> EmailAddresses 
        { 
            get => _emailAddresses; 
            set
            {
                _emailAddresses = value; 

                NotifyPropertyChanged(nameof(EmailAddresses));
            }
        }

        private IUserContactsService _contactService { get; set; } 
        public string Address
        {
            get => _address; 
            set
            {
                _address = value; 

                NotifyPropertyChanged(nameof(Address)); 
                // EmailAddressIsValid is derived from Address and has no setter of its own, so it
                // is raised here to let bindings re-evaluate it.
                NotifyPropertyChanged(nameof(EmailAddressIsValid));
            }
        }

        public string Subject
        {
            get => _subject; 
            set
            {
                _subject = value; 

                NotifyPropertyChanged(nameof(Subject));
            }
        }

        public bool IsLandscape
        {
            get => _isLandscape; 
            set
            {
                _isLandscape = value; 

                NotifyPropertyChanged(nameof(IsLandscape));
            }
        }

        public bool ShowAddressBook 
        {
            get => _showAddressBook; 
            set
            {
                _showAddressBook = value; 

                NotifyPropertyChanged(nameof(ShowAddressBook));
            }
        }

        public bool EmailAddressIsValid => EmailService.EmailAddressIsValid(Address);

        /// <summary>
        /// This property is derived from the list count and is not raised automatically, so Add,
        /// Remove and LookupContact raise it after changing the list.
        /// </summary>
        public bool HasRecipients => EmailAddresses.Count > 0; 


        /// <summary>
        /// These plain properties raise no change notification; SetExportFormat raises ExportAsXls
        /// by hand.
        /// </summary>
        public bool ExportAsXls { get; set; } 
        public bool IncludeScoring { get; set; } 
        public bool IncludeImages { get; set; } 

        public bool IncludeConditionCalculation { get; set; }

        public bool ShowIncludeOptions { get; set; }

        public bool ShowIncludeConditionCalculation { get; set; }

        public string PageTitle { get; set; } 

        public string OkButtonText { get; set; } 
        public string CancelButtonText { get; set; } 
        public ShareInstanceConfig ShareConfig { get; set; } 
        public int CornerRadius => Device.RuntimePlatform == DataModel.Enum.OperatingSystem.Android
            ? 14
            : 8;

        #endregion

        #region Public Methods

        /// <summary>
        /// Unsubscribes the same message key used in the constructor, so the page stops delivering
        /// orientation changes to this instance.
        /// </summary>
        public override void CleanupPage()
        {
            base.CleanupPage();
            MessagingCenter.Unsubscribe<View.EnterEmailAddressPage, DeviceOrientations>(this, "EnterEmailAddressPage:DeviceOrientationChanged");
        }

        private void OnDeviceOrientationChanged(object sender, DeviceOrientations orientation)
        {
            // Any orientation other than Landscape counts as portrait.
            IsLandscape = orientation == DeviceOrientations.Landscape; 
        }

        #endregion

        #region Private Methods

        //Call contacts app to get email addresses.
        private async void LookupContact()
        {
            try
            {
                // Any exception from the contacts service is caught below, so a failed lookup
                // leaves the list as it was.
                List<string> emailAddresses = await _contactService.SelectEmailFromContacts();

                if (emailAddresses != null)
                {
                    foreach (string email in emailAddresses)
                    {
                        // Blank or invalid addresses from the contact are skipped silently.
                        if (!string.IsNullOrWhiteSpace(email) && EmailService.EmailAddressIsValid(email))
                        {
                            // The new id is one more than the current maximum, or 1 when the list
                            // is empty. For example, ids 1, 2 and 5 give 6. Ids stay unique after
                            // removals, which Remove depends on because it looks items up by id.
                            EmailAddresses.Add(new EmailAddressListItem
                            {
                                Id = EmailAddresses.Count == 0 ? 1 : EmailAddresses.Max(x => x.Id) + 1,
                                Address = email.Trim(),
                                RemoveCommand = new Command<int>(Remove)
                            });
                        }
                    }

                    // Raised once after the loop rather than once for each address.
                    NotifyPropertyChanged(nameof(HasRecipients));
                }
            }
            catch (Exception ex)
            {
                // Failures are reported both to App Center Crashes and to the app log. Addresses
                // added before the failure stay in the list.
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in Enter Email Address VM : LookupContact." }
                };
                Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO {Ex = ex, Message = "Exception in Enter Email Address VM : LookupContact" }); 
            }
        }

        private void Add()
        {
            // The same validity check the view binds to, so only a valid typed address is added;
            // the address is trimmed before it is stored.
            if (!EmailAddressIsValid)
                return; 

            EmailAddresses.Add(new EmailAddressListItem
            {
                Id = EmailAddresses.Count == 0 ? 1 : EmailAddresses.Max(x => x.Id) + 1, 
                Address = Address.Trim(),
                RemoveCommand = new Command<int>(Remove)
            });

            NotifyPropertyChanged(nameof(HasRecipients));

            // Clearing through the setter also raises EmailAddressIsValid, which resets the input
            // state.
            Address = ""; 
        }

        /// <summary>
        /// An id with no matching item does nothing and raises no notification.
        /// </summary>
        private void Remove(int id)
        {
            EmailAddressListItem email = EmailAddresses.FirstOrDefault(x => x.Id == id);

            if (email != null)
            {
                EmailAddresses.Remove(email); 
                NotifyPropertyChanged(nameof(HasRecipients));
            }
        }

        public override void AcceptModal()
        {
            //Test for values.
            if (EmailAddresses.Count == 0)
            {
                // An empty recipient list shows an alert and keeps the modal open.
                DialogService.PresentOKAlert("Share Failed",
                    "No recipients have been entered, please add recipients and try again.", "Ok");

                return;
            }

            // Skips completion when no caller is waiting; the source is cleared afterwards so a
            // second accept does not complete twice.
            if (_taskCompletionSource != null)
            {
                string recipients = string.Join(";", EmailAddresses.Select(x => x.Address));

                // EmailPDF and EmailXLS are set as opposites, so exactly one export format is
                // requested.
                EmailInstanceDTO email = new EmailInstanceDTO
                {
                    Recipients = recipients,
                    Subject = Subject,
                    EmailPDF = !ExportAsXls,
                    EmailXLS = ExportAsXls,
                    Images = IncludeImages,
                    Scores = IncludeScoring,
                    ConditionCalculation = IncludeConditionCalculation
                };

                ModalClosedCleanly = true;
                _taskCompletionSource.SetResult(email);
                _taskCompletionSource = null;
            }
        }

        public override async void CancelModal()
        {
            // An empty list has nothing to lose, so it cancels without asking.
            bool cancel = EmailAddresses.Count == 0;

            if (!cancel)
                cancel = await DialogService.PresentOKCancelAlert("Confirm Cancel", "The survey will not be shared, continue?", "No", "Yes");

            if (cancel)
                base.CancelModal();
        }

        /// <summary>
        /// The command parameter chooses XLS when true and PDF when false; the notification is
        /// raised by hand because ExportAsXls is an auto-property.
        /// </summary>
        private void SetExportFormat(bool exportAsXls)
        {
            ExportAsXls = exportAsXls; 
            NotifyPropertyChanged(nameof(ExportAsXls)); 
        }
        #endregion
    }
}
