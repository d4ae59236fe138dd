/*
 * Drives a modal form for creating an SI7 work order. It logs in for a token, loads level 1
 * locations and equipment groups, then loads each next list as the user picks a value. A
 * successful send completes the modal's result with the response text. Each chained Selected*
 * setter that sees a new value clears the lists and choices below it and fetches the next level
 * with the shared Token and Email, raising LoadingSI7Data around the call. The location chain runs
 * L1 to L4 and the equipment chain runs group, style, problem code. ProblemCodeSelected then
 * decides whether the create button panel is shown.
 */
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Modal view model whose string result is the response text of a created work order, delivered
    /// through the base class's _taskCompletionSource.
    /// </summary>
    public class CreateSI7WorkOrdersModalVM : ModalViewModelBase<string>
    {
        #region Properties

        #region Public

        public bool IsRetail { get => _isRetail; set { _isRetail = value; NotifyPropertyChanged(); } }
        /// <summary>
        /// Bound busy flag; each fetch sets it true and sets it back to false after the fetch ends,
        /// whether or not it failed.
        /// </summary>
        public bool LoadingSI7Data { get => _loadingSi7Data; set { _loadingSi7Data = value; NotifyPropertyChanged(); } }
        /// <summary>
        /// Decided after level 1 loading: false when no location rows came back or the lone row is
        /// a "no data found" marker.
        /// </summary>
        public bool CanCreateWorkOrder { get => _canCreateWorkOrder; set { _canCreateWorkOrder = value; NotifyPropertyChanged(); } }
        /// <summary>
        /// Written only by ProblemCodeSelected, alongside showing or hiding the button panel.
        /// </summary>
        public bool EnableCreateWorkOrderButton { get => _enableCreateWorkOrderButton; set { _enableCreateWorkOrderButton = value; NotifyPropertyChanged(); } }
        public string Message { get => _message; set { _message = value; NotifyPropertyChanged(); } }
        public string WorkOrderDescription { get => _workOrderDescription; set { _workOrderDescription = value; NotifyPropertyChanged(); } }
        /// <summary>
        /// Each read of this property builds a new Command wrapping CreateWorkOrder.
        /// </summary>
        public ICommand CreateWorkOrderCommand => new Command(CreateWorkOrder);
        public ICommand CancelWorkOrderCommand => new Command(CancelModal);

        #region Private
        /// <summary>
        /// Holds the last SendSI7Workorder response; it is set to null when the send throws.
        /// </summary>
        private GalralinResponseDTO galralinResponse { get; set; }

        /// <summary>
        /// Session token from Si7Login, passed to every SI7 fetch and to the final send; null until
        /// login completes.
        /// </summary>
        private string Token { get; set; }
        /// <summary>
        /// Session email, set by the DTO constructor; sent with the login, the location fetches and
        /// the final send, but not with the equipment fetches.
        /// </summary>
        private string Email { get; set; }
        #endregion

        #region Si7 Smart-Template values
        //L1 Basics
        private ObservableCollection<SI7_L1Basic> _si7L1Basics;
        public ObservableCollection<SI7_L1Basic> Si7L1Basics
        {
            get => _si7L1Basics;
            set
            {
                _si7L1Basics = value;
                NotifyPropertyChanged();
            }
        }

        private SI7_L1Basic _selectedL1Basic;
        /// <summary>
        /// The setter runs L1Selected before storing, and only when the value differs by !=.
        /// L1Selected is async void, so the setter stores the field once L1Selected reaches its
        /// first await. SelectedL1Basic therefore already holds the new value when a later
        /// L2Selected reads it.
        /// </summary>
        public SI7_L1Basic SelectedL1Basic
        {
            get => _selectedL1Basic;
            set
            {
                if (value != _selectedL1Basic)
                {
                    L1Selected(value);
                }
                _selectedL1Basic = value;
                NotifyPropertyChanged();
            }
        }

        //L2 Basics
        private ObservableCollection<SI7_L2Basic> _si7L2Basics;
        public ObservableCollection<SI7_L2Basic> Si7L2Basics
        {
            get => _si7L2Basics;
            set
            {
                _si7L2Basics = value;
                NotifyPropertyChanged();
            }
        }

        private SI7_L2Basic _selectedL2Basic;
        /// <summary>
        /// The setter runs L2Selected only for a changed value, then stores it. A null value clears
        /// the L3 choice through the L3 setter.
        /// </summary>
        public SI7_L2Basic SelectedL2Basic
        {
            get => _selectedL2Basic;
            set
            {
                if (value != _selectedL2Basic)
                {
                    L2Selected(value);
                }
                _selectedL2Basic = value;
                NotifyPropertyChanged();
            }
        }

        //L3 Basics
        private ObservableCollection<SI7_L3Basic> _si7L3Basics;
        public ObservableCollection<SI7_L3Basic> Si7L3Basics
        {
            get => _si7L3Basics;
            set
            {
                _si7L3Basics = value;
                NotifyPropertyChanged();
            }
        }

        private SI7_L3Basic _selectedL3Basic;
        /// <summary>
        /// The setter runs L3Selected only for a changed value; L3Selected fetches the L4 list
        /// using the L1 and L2 numbers already stored.
        /// </summary>
        public SI7_L3Basic SelectedL3Basic
        {
            get => _selectedL3Basic;
            set
            {
                if (value != _selectedL3Basic)
                {
                    L3Selected(value);
                }
                _selectedL3Basic = value;
                NotifyPropertyChanged();
            }
        }

        //L4 Basics
        private ObservableCollection<SI7_L4Basic> _si7L4Basics;
        public ObservableCollection<SI7_L4Basic> Si7L4Basics
        {
            get => _si7L4Basics;
            set
            {
                _si7L4Basics = value;
                NotifyPropertyChanged();
            }
        }

        private SI7_L4Basic _selectedL4Basic;
        /// <summary>
        /// No fetch follows an L4 pick. Every set, even of the same value, rechecks the button
        /// through ProblemCodeSelected, after the field is stored so the check sees the new value.
        /// </summary>
        public SI7_L4Basic SelectedL4Basic
        {
            get => _selectedL4Basic;
            set
            {
                _selectedL4Basic = value;
                ProblemCodeSelected();
                NotifyPropertyChanged();
            }
        }

        //EquipmentGroup
        private ObservableCollection<SI7_EquipmentGroup> _si7EquipmentGroups;
        public ObservableCollection<SI7_EquipmentGroup> Si7EquipmentGroups
        {
            get => _si7EquipmentGroups;
            set
            {
                _si7EquipmentGroups = value;
                NotifyPropertyChanged();
            }
        }

        private SI7_EquipmentGroup _selectedEquipmentGroup;
        /// <summary>
        /// The setter runs EquipmentGroupSelected only for a changed value; that handler resets the
        /// style and problem code lists below.
        /// </summary>
        public SI7_EquipmentGroup SelectedEquipmentGroup
        {
            get => _selectedEquipmentGroup;
            set
            {
                if (value != _selectedEquipmentGroup)
                {
                    EquipmentGroupSelected(value);
                }
                _selectedEquipmentGroup = value;
                NotifyPropertyChanged();
            }
        }

        //EquipmentStyle
        private ObservableCollection<SI7_EquipmentStyle> _si7EquipmentStyles;
        public ObservableCollection<SI7_EquipmentStyle> Si7EquipmentStyles
        {
            get => _si7EquipmentStyles;
            set
            {
                _si7EquipmentStyles = value;
                NotifyPropertyChanged();
            }
        }

        private SI7_EquipmentStyle _selectedEquipmentStyle;
        /// <summary>
        /// The setter runs EquipmentStyleSelected only for a changed value; that handler fetches
        /// problem codes for the chosen style.
        /// </summary>
        public SI7_EquipmentStyle SelectedEquipmentStyle
        {
            get => _selectedEquipmentStyle;
            set
            {
                if (value != _selectedEquipmentStyle)
                {
                    EquipmentStyleSelected(value);
                }
                _selectedEquipmentStyle = value;
                NotifyPropertyChanged();
            }
        }

        //ProblemCode
        private ObservableCollection<SI7_ProblemCode> _si7ProblemCodes;
        public ObservableCollection<SI7_ProblemCode> Si7ProblemCodes
        {
            get => _si7ProblemCodes;
            set
            {
                _si7ProblemCodes = value;
                NotifyPropertyChanged();
            }
        }

        private SI7_ProblemCode _selectedProblemCode;
        /// <summary>
        /// Like SelectedL4Basic, every set stores first and then rechecks the create button.
        /// </summary>
        public SI7_ProblemCode SelectedProblemCode
        {
            get => _selectedProblemCode;
            set
            {
                _selectedProblemCode = value;
                ProblemCodeSelected();
                NotifyPropertyChanged();
            }
        }

        //Currency
        private bool _isCurrencyCodes;
        /// <summary>
        /// True when the currency code setting yields at least one entry; ProblemCodeSelected then
        /// also requires a chosen currency code.
        /// </summary>
        public bool IsCurrencyCodes
        {
            get => _isCurrencyCodes;
            set
            {
                _isCurrencyCodes = value;
                NotifyPropertyChanged();
            }
        }

        private ObservableCollection<string> _si7CurrencyCodes;
        public ObservableCollection<string> SI7CurrencyCodes
        {
            get => _si7CurrencyCodes;
            set
            {
                _si7CurrencyCodes = value;
                NotifyPropertyChanged();
            }
        }

        private string _selectedCurrencyCode;
        /// <summary>
        /// Rechecks the create button on every set, so picking or clearing a currency can show or
        /// hide it.
        /// </summary>
        public string SelectedCurrencyCode
        {
            get => _selectedCurrencyCode;
            set
            {
                _selectedCurrencyCode = value;
                ProblemCodeSelected();
                NotifyPropertyChanged();
            }
        }
        #endregion

        public bool IsModalCall { get; set; }
        /// <summary>
        /// Panel that holds the create button; AnimateCreateWorkOrderButton sets its height to 50
        /// to show it and 0 to hide it.
        /// </summary>
        public AnimatedPanelVMBase WorkOrderAnimation { get; set; }
        #endregion
        #endregion

        #region Fields
        #region Private
        private bool _isRetail, _loadingSi7Data, _canCreateWorkOrder, _enableCreateWorkOrderButton;

        private string _message, _workOrderDescription;

        /// <summary>
        /// Ids taken from the constructors; both must be above zero or login and level 1 loading do
        /// nothing.
        /// </summary>
        private int _moduleId, _moduleContentId, _galralinModuleAttributeId;
        /// <summary>
        /// Sent as CustomerNumber, with an empty string used when it is null.
        /// </summary>
        private string _galralinCustomerNumber;
        /// <summary>
        /// Set while a create is running, so a second tap returns at once.
        /// </summary>
        private bool _isCreatingWorkOrder;
        private bool _invalidValues;

        private ModuleHydratedDTO _hydratedModule;
        ModuleContentHydratedDTO _hydratedModuleContent;
        #endregion
        #endregion
        #region Constructors
        /// <summary>
        /// Every other constructor chains here, so WorkOrderAnimation exists before any handler
        /// calls AnimateCreateWorkOrderButton, which reads it without a null check.
        /// </summary>
        public CreateSI7WorkOrdersModalVM()
        {
            WorkOrderAnimation = new AnimatedPanelVMBase
            {
                AnimationDuration = 500,
                CanExpandPanel = true
            };
        }
        /// <summary>
        /// Stores only the ids; Email and Token stay unset and no login starts.
        /// </summary>
        public CreateSI7WorkOrdersModalVM(int moduleId, int moduleContentId) : this()
        {
            _moduleId = moduleId;
            _moduleContentId = moduleContentId;
        }
        /// <summary>
        /// Ids fall back to 0 when a DTO or its module is null, which makes Si7Login skip all
        /// loading.
        /// </summary>
        public CreateSI7WorkOrdersModalVM(ModuleHydratedDTO _module, ModuleContentHydratedDTO _moduleContent, bool isModalCall = false) : this()
        {
            _hydratedModule = _module;
            _moduleId = _module?.Module?.ModuleId ?? 0;
            _hydratedModuleContent = _moduleContent;
            _moduleContentId = _moduleContent?.ModuleContentId ?? 0;

            IsModalCall = isModalCall;

            Email = SqlUoW.Sessions.Email;

            // Si7Login is async void, so the constructor returns before the login finishes; the
            // view follows progress through Message and LoadingSI7Data.
            Si7Login();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds the DTO from the current choices, validates it, then sends it on a worker thread.
        /// On success the modal result is the response text; on failure an alert is shown and the
        /// modal stays open.
        /// </summary>
        private async void CreateWorkOrder()
        {
            if (_isCreatingWorkOrder)
                return;

            _invalidValues = true;
            _isCreatingWorkOrder = true;

            // Missing choices become empty strings so validation can test them with
            // IsNullOrWhiteSpace. The level Number values travel as separate arguments to the
            // send.
            var sI7WorkOrder = new SI7WorkOrderDTO
            {
                CustomerNumber = _galralinCustomerNumber ?? string.Empty,
                City = SelectedL1Basic?.Name ?? string.Empty,
                Address = SelectedL2Basic?.Name ?? string.Empty,
                Area = SelectedL3Basic?.Name ?? string.Empty,
                Space = SelectedL4Basic?.Name ?? string.Empty,
                EquipmentGroup = SelectedEquipmentGroup?.Name ?? string.Empty,
                EquipmentStyle = SelectedEquipmentStyle?.Name ?? string.Empty,
                ProblemCode = SelectedProblemCode?.Number ?? string.Empty,
                Text = WorkOrderDescription ?? string.Empty,
                CustomerSiteNumber = SelectedL4Basic?.NumberSite,
                RestCustomerNumber = SelectedL4Basic?.Number,
                CurrencyCode = SelectedCurrencyCode
            };

            if (ValidateWorkOrderData(sI7WorkOrder))
            {
                try
                {
                    DialogService.ShowLoading("Creating Work Order", "Please Wait", false);
                    await Task.Run(() =>
                    {
                        // The chosen objects are dereferenced directly. Validation proved them
                        // non-null: a non-blank City, for example, means SelectedL1Basic?.Name was
                        // not null.
                        galralinResponse = UoW.SI7WorkOrders.SendSI7Workorder(Token, Email,
                            _selectedL1Basic.Number,
                            _selectedL2Basic.Number, _selectedL3Basic.Number, _selectedL4Basic.Number, _selectedProblemCode.Number,
                            sI7WorkOrder.Text, sI7WorkOrder);

                        DialogService.HideLoading();

                        // The form is reset before the response is checked, so the choices are
                        // cleared whether the send succeeded or not.
                        ResetWorkOrderPage();
                        // The result is set at most once. The source is nulled after SetResult, so
                        // a later create cannot complete it again.
                        if (_taskCompletionSource != null)
                        {
                            if (galralinResponse.IsSuccessful)
                            {
                                _taskCompletionSource.SetResult(galralinResponse.Response);
                                _taskCompletionSource = null;
                                ModalClosedCleanly = true;
                            }
                            else
                            {
                                DialogService.PresentOKAlert("Work Order Not Created", "A problem was encountered while creating the work order, ensure that your device is connected to the internet then try creating the work order again. If problems persist, please contact support in regards to this issue.", "Ok");
                            }
                        }
                    });
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO
                    {
                        Message = "Exception in CreateSI7WorkOrdersVM method CreateWorkOrder.",
                        Ex = e
                    });
                    // The exception is logged and swallowed, and no result is set. The loading
                    // dialog is closed, so the modal can be used again.
                    galralinResponse = null;
                    DialogService.HideLoading();
                }
            }
            else if (!_invalidValues)
            {
                await Task.Run(() =>
                {
                    _taskCompletionSource.SetResult("");
                    _taskCompletionSource = null;
                    ModalClosedCleanly = true;
                });
            }
            // Reached after a send, an exception or a failed validation alike, so the user can
            // always try again.
            _isCreatingWorkOrder = false;
        }

        /// <summary>
        /// Logs in on a worker thread, then starts level 1 loading. With either id at zero it
        /// changes nothing, leaving Message and LoadingSI7Data as they were.
        /// </summary>
        public async void Si7Login()
        {
            try
            {
                if (_moduleId > 0 && _moduleContentId > 0)
                {
                    Message = "Logging in...";
                    LoadingSI7Data = true;

                    await Task.Run(async () =>
                    {
                        Token = await UoW.SI7WorkOrders.SI7_Login(Email);
                    });
                    // Called only after the await, so Token is set before the level 1 fetches use
                    // it. LoadSi7Level1 is async void, so its exceptions never reach this catch.
                    LoadSi7Level1();

                    return;
                }
            }
            catch (Exception e)
            {
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in CreateSI7WorkOrdersVM method GetGalralinCustomerNumber.",
                    Ex = e
                });
                // A failed login loads nothing: the loading ends and the location shows as not found.
                CanCreateWorkOrder = false;
                Message = "Location Not Found.";
                LoadingSI7Data = false;
            }
        }

        /// <summary>
        /// Fetches level 1 locations and then equipment groups, one after another. Currency codes
        /// are read only when at least one location came back.
        /// </summary>
        public async void LoadSi7Level1()
        {
            try
            {
                if (_moduleId > 0 && _moduleContentId > 0)
                {
                    Message = "Loading Data";
                    LoadingSI7Data = true;

                    await Task.Run(async () =>
                    {
                        var l1Basics = await UoW.SI7WorkOrders.SI7_GetL1Basics(Token, Email);
                        Si7L1Basics = new ObservableCollection<SI7_L1Basic>(l1Basics.ToList());
                        var equipmentGroups = await UoW.SI7WorkOrders.GetEquipmentGroups(Token);
                        Si7EquipmentGroups = new ObservableCollection<SI7_EquipmentGroup>(equipmentGroups.ToList());
                        if (Si7L1Basics.Count > 0)
                        {
                            GetCurrencyCodes();
                        }
                    });
                    return;
                }
            }
            catch (Exception e)
            {
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in CreateSI7WorkOrdersVM method GetGalralinCustomerNumber.",
                    Ex = e
                });
            }
            finally
            {
                // The finally block also runs when an id is zero or a fetch throws; a null list
                // then leaves CanCreateWorkOrder false through the null-conditional checks.
                CanCreateWorkOrder = Si7L1Basics?.Count > 0 || Si7L1Basics?.Any() == true;
                if (Si7L1Basics?.Count == 1 && Si7L1Basics.FirstOrDefault() != null)
                {
                    // A single row whose lowercased Name contains "no data found" counts as no
                    // data. For example, a lone "No Data Found" row gives false and the message
                    // "Location Not Found." A null Name also yields false, because null == true is
                    // false.
                    CanCreateWorkOrder = !Si7L1Basics.FirstOrDefault().Name?.ToLower().Contains("no data found") == true;
                }

                Message = CanCreateWorkOrder ? "" : "Location Not Found.";

                LoadingSI7Data = false;
            }
        }

        /// <summary>
        /// Splits the comma-separated "SI7 Currency Codes" global setting into the picker list;
        /// "USD,EUR" gives two entries, and entries are not trimmed. A missing setting leaves the
        /// list and IsCurrencyCodes untouched, while an empty value gives an empty list and
        /// IsCurrencyCodes false.
        /// </summary>
        private void GetCurrencyCodes()
        {
            var currencyCodeSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("SI7 Currency Codes");

            if (currencyCodeSetting != null)
            {
                SI7CurrencyCodes = new ObservableCollection<string>();

                var codes = string.IsNullOrEmpty(currencyCodeSetting.Value)
                    ? null
                    : currencyCodeSetting.Value.Split(new[] { ',' });

                if (codes != null)
                {
                    foreach (var code in codes)
                    {
                        SI7CurrencyCodes.Add(code);
                    }
                }

                IsCurrencyCodes = SI7CurrencyCodes.Count > 0;
            }
        }

        /// <summary>
        /// Checks City, Address, Area, Space and ProblemCode in that order and alerts only for the
        /// first blank one. Equipment group, style, description and currency code are not checked.
        /// </summary>
        private bool ValidateWorkOrderData(SI7WorkOrderDTO sI7WorkOrder)
        {
            if (string.IsNullOrWhiteSpace(sI7WorkOrder.City))
            {
                DialogService.PresentOKAlert("No City Selected", "You must select a value for the floor before creating a work order.", "Ok");
                return false;
            }
            if (string.IsNullOrWhiteSpace(sI7WorkOrder.Address))
            {
                DialogService.PresentOKAlert("No Address Selected", "You must select a value for the problem area before creating a work order.", "Ok");
                return false;
            }
            if (string.IsNullOrWhiteSpace(sI7WorkOrder.Area))
            {
                DialogService.PresentOKAlert("No Area Selected", "You must select a value for the task before creating a work order.", "Ok");
                return false;
            }
            if (string.IsNullOrWhiteSpace(sI7WorkOrder.Space))
            {
                DialogService.PresentOKAlert("No Space Selected", "You must select a value for the task before creating a work order.", "Ok");
                return false;
            }
            if (string.IsNullOrWhiteSpace(sI7WorkOrder.ProblemCode))
            {
                DialogService.PresentOKAlert("No ProblemCode Selected", "You must select a value for the problem code before creating a work order.", "Ok");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clearing L1 runs L1Selected(null), which empties the L2 to L4 lists. Clearing the group
        /// runs EquipmentGroupSelected(null), which empties styles and problem codes. The empty
        /// currency code rechecks the button.
        /// </summary>
        private void ResetWorkOrderPage()
        {
            SelectedL1Basic = null;
            SelectedEquipmentGroup = null;
            WorkOrderDescription = string.Empty;
            SelectedCurrencyCode = string.Empty;
        }
        #region L1,L2,L3,L4 Basics selected events
        /// <summary>
        /// A null L1 clears the lower lists and hides the button. Otherwise it clears L2 to L4 and
        /// fetches L2 for the chosen L1.
        /// </summary>
        private async void L1Selected(SI7_L1Basic l1Basic)
        {
            if(l1Basic == null)
            {
                Si7L2Basics = null;
                Si7L3Basics = null;
                Si7L4Basics = null;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                LoadingSI7Data = true;
                Si7L2Basics = null;
                // Backing fields are cleared directly to skip L2Selected and L3Selected and their
                // own fetches. SelectedL4Basic goes through its setter, so the button is rechecked
                // and hidden.
                _selectedL2Basic = null;
                Si7L3Basics = null;
                _selectedL3Basic = null;
                Si7L4Basics = null;
                SelectedL4Basic = null;
                try
                {
                    var l2Results = await UoW.SI7WorkOrders.SI7_GetL2Basics(Token, Email, l1Basic.Number);
                    Si7L2Basics = new ObservableCollection<SI7_L2Basic>(l2Results);
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersModalVM method L1Selected.", Ex = e });
                }
                // Also reached after a failed fetch, so the busy state always ends; the L2 list
                // then stays null.
                LoadingSI7Data = false;
            }

        }

        /// <summary>
        /// A null L2 clears SelectedL3Basic through its setter, which runs L3Selected(null) if an
        /// L3 was chosen. Otherwise the L3 and L4 lists are reset and L3 is fetched.
        /// </summary>
        private async void L2Selected(SI7_L2Basic l2Basic)
        {
            if(l2Basic == null)
            {
                SelectedL3Basic = null;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                LoadingSI7Data = true;
                Si7L3Basics = null;
                _selectedL3Basic = null;
                Si7L4Basics = null;
                SelectedL4Basic = null;
                try
                {
                    // The level 3 lookup needs both the L1 and the L2 number.
                    var l3Results = await UoW.SI7WorkOrders.SI7_GetL3Basics(Token, Email, SelectedL1Basic.Number, l2Basic.Number);
                    Si7L3Basics = new ObservableCollection<SI7_L3Basic>(l3Results);
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersModalVM method L2Selected.", Ex = e });
                }
                LoadingSI7Data = false;
            }
        }

        /// <summary>
        /// A null L3 clears the L4 choice and hides the button; otherwise it resets L4 and fetches
        /// it.
        /// </summary>
        private async void L3Selected(SI7_L3Basic l3Basic)
        {
            if(l3Basic == null)
            {
                SelectedL4Basic = null;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                LoadingSI7Data = true;
                SelectedL4Basic = null;
                Si7L4Basics = null;

                try
                {
                    // The level 4 lookup needs the numbers of all three upper choices.
                    var l4Results = await UoW.SI7WorkOrders.SI7_GetL4Basics(Token, Email,
                        SelectedL1Basic.Number, SelectedL2Basic.Number, l3Basic.Number);
                    Si7L4Basics = new ObservableCollection<SI7_L4Basic>(l4Results);
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersModalVM method L3Selected.", Ex = e });
                }
                LoadingSI7Data = false;
            }
        }
        #endregion

        #region Equipment Group, Equipment Style and ProblemCode selected events
        /// <summary>
        /// The equipment chain sends only Token, not Email. A null group clears the style and
        /// problem code lists and the problem code choice.
        /// </summary>
        private async void EquipmentGroupSelected(SI7_EquipmentGroup equipmentGroup)
        {
            if(equipmentGroup == null)
            {
                Si7EquipmentStyles = null;
                Si7ProblemCodes = null;
                SelectedProblemCode = null;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                LoadingSI7Data = true;
                Si7EquipmentStyles = null;
                Si7ProblemCodes = null;
                // Clearing the problem code through its setter rechecks the button and hides it.
                SelectedProblemCode = null;

                try
                {
                    var styleResults = await UoW.SI7WorkOrders.GetEquipmentStyles(Token, equipmentGroup.Number);
                    Si7EquipmentStyles = new ObservableCollection<SI7_EquipmentStyle>(styleResults);
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersModalVM method EquipmentGroupSelected.", Ex = e });
                }
                LoadingSI7Data = false;
            }
        }

        /// <summary>
        /// A null style clears only the problem code choice and leaves the problem code list as it
        /// is.
        /// </summary>
        private async void EquipmentStyleSelected(SI7_EquipmentStyle equipmentStyle)
        {
            if(equipmentStyle == null)
            {
                SelectedProblemCode = null;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                LoadingSI7Data = true;
                Si7ProblemCodes = null;
                SelectedProblemCode = null;

                try
                {
                    var problemResults = await UoW.SI7WorkOrders.GetProblemCodes(Token, equipmentStyle.Number);
                    Si7ProblemCodes = new ObservableCollection<SI7_ProblemCode>(problemResults);
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersModalVM method EquipmentStyleSelected.", Ex = e });
                }
                LoadingSI7Data = false;
            }

        }

        /// <summary>
        /// Shows the button only when a problem code and an L4 location are chosen and, if currency
        /// codes are offered, a currency code is chosen too. For example, with a problem code and
        /// L4 set, IsCurrencyCodes true and an empty currency, the button stays hidden.
        /// </summary>
        public void ProblemCodeSelected()
        {
            if (_selectedProblemCode == null || _selectedL4Basic == null || (IsCurrencyCodes && string.IsNullOrEmpty(_selectedCurrencyCode)))
            {
                EnableCreateWorkOrderButton = false;
                AnimateCreateWorkOrderButton();
                return;
            }

            EnableCreateWorkOrderButton = true;
            AnimateCreateWorkOrderButton(true);
        }

        /// <summary>
        /// Changes the panel only when its expanded state differs from the one asked for.
        /// ExpandPanel is called both to show the panel, with height 50, and to hide it, with
        /// height 0.
        /// </summary>
        private void AnimateCreateWorkOrderButton(bool showButton = false)
        {
            if (!showButton && WorkOrderAnimation.PanelIsExpanded)
            {
                WorkOrderAnimation.PanelHeight = 0;
                WorkOrderAnimation.ExpandPanel();
            }

            if (showButton && !WorkOrderAnimation.PanelIsExpanded)
            {
                WorkOrderAnimation.PanelHeight = 50;
                WorkOrderAnimation.ExpandPanel();
            }
        }
        #endregion
        #endregion


    }
}
