/*
 * View model for a page that builds a work order from two cascading pickers and sends it to a
 * remote service through UoW.SI7WorkOrders. One picker is a four-level location chain (L1 to L4);
 * the other is equipment group, then style, then problem code; a currency code is optional. The
 * hydrated constructor logs in to get a token, then loads the first location level, the equipment
 * groups and the currency codes. Each selection setter runs a handler that clears the levels below
 * it and fetches the next list with Token and Email. pcSelected decides whether the create button
 * shows, and CreateWorkOrder validates the selections, sends them and resets the page.
 */
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
	public class CreateSI7WorkOrdersVM : ViewModelBase
	{
		#region Fields

		private int _moduleId;
		private int _moduleContentId;
		private ModuleHydratedDTO _hydratedModule;
		private ModuleContentHydratedDTO _hydratedModuleContent;
		private int _galralinModuleAttributeId;

		private string _galralinCustomerNumber;
		/// <summary>
		/// Email is copied from the session in the hydrated constructor; Token stays null until
		/// Si7Login finishes, and every service call passes both.
		/// </summary>
		private string Email { get; set; }
		private string Token { get; set; }
		private bool _isRetail;
		private bool _loadingSI7Data;
		private bool _canCreateWorkOrder;
		private bool _enableCreateWorkOrderButton;
		private string _message;
		private string _workOrderDescription;
		private ObservableCollection<SI7_L1Basic> _si7L1Basics;
		private SI7_L1Basic _selectedL1Basic;
		private ObservableCollection<SI7_L2Basic> _si7L2Basics;
		private SI7_L2Basic _selectedL2Basic;
		private ObservableCollection<SI7_L3Basic> _si7L3Basics;
		private SI7_L3Basic _selectedL3Basic;
		private ObservableCollection<SI7_L4Basic> _si7L4Basics;
		private SI7_L4Basic _selectedL4Basic;
		private ObservableCollection<SI7_EquipmentGroup> _si7EquipmentGroups;
		private SI7_EquipmentGroup _selectedEquipmentGroup;
		private ObservableCollection<SI7_EquipmentStyle> _si7EquipmentStyles;
		private SI7_EquipmentStyle _selectedEquipmentStyle;
		private ObservableCollection<SI7_ProblemCode> _si7ProblemCodes;
		private SI7_ProblemCode _selectedProblemCode;
		private bool _isCurrencyCodes;
		private ObservableCollection<string> _si7CurrencyCodes;
		private string _selectedCurrencyCode;

		/// <summary>
		/// Re-entry guard for CreateWorkOrder: taps made while a send is running return at once;
		/// its outer finally clears the flag.
		/// </summary>
		private bool _isCreatingWorkOrder = false;

		#endregion Fields

		#region Properties

		public bool IsRetail { get { return _isRetail; } set { _isRetail = value; NotifyPropertyChanged("IsRetail"); } }
		public bool LoadingSI7Data { get { return _loadingSI7Data; } set { _loadingSI7Data = value; NotifyPropertyChanged("LoadingSI7Data"); } }
		public bool CanCreateWorkOrder { get { return _canCreateWorkOrder; } set { _canCreateWorkOrder = value; NotifyPropertyChanged("CanCreateWorkOrder"); } }
		public bool EnableCreateWorkOrderButton { get { return _enableCreateWorkOrderButton; } set { _enableCreateWorkOrderButton = value; NotifyPropertyChanged("EnableCreateWorkOrderButton"); } }
		public string Message { get { return _message; } set { _message = value; NotifyPropertyChanged("Message"); } }
		public string WorkOrderDescription { get { return _workOrderDescription; } set { _workOrderDescription = value; NotifyPropertyChanged("WorkOrderDescription"); } }

		public ObservableCollection<SI7_L1Basic> Si7L1Basics
		{
			get
			{
				return _si7L1Basics;
			}

			set
			{
				_si7L1Basics = value;
				NotifyPropertyChanged("Si7L1Basics");
			}
		}
		/// <summary>
		/// The handler runs only when the value changes, and before the field is assigned.
		/// L1Selected is async void, so it runs up to its first await, then the setter stores the
		/// new value.
		/// </summary>
		public SI7_L1Basic SelectedL1Basic { get { return _selectedL1Basic; } set { if (value != _selectedL1Basic) { L1Selected(value); } _selectedL1Basic = value; NotifyPropertyChanged("SelectedL1Basic"); } }
		public ObservableCollection<SI7_L2Basic> Si7L2Basics
		{
			get
			{
				return _si7L2Basics;
			}

			set
			{
				_si7L2Basics = value;
				NotifyPropertyChanged("Si7L2Basics");
			}
		}
		/// <summary>
		/// L2Selected reads SelectedL1Basic.Number, which is already set because an L2 list only
		/// exists after an L1 choice.
		/// </summary>
		public SI7_L2Basic SelectedL2Basic { get { return _selectedL2Basic; } set { if (value != _selectedL2Basic) { L2Selected(value); } _selectedL2Basic = value; NotifyPropertyChanged("SelectedL2Basic"); } }

		public ObservableCollection<SI7_L3Basic> Si7L3Basics
		{
			get
			{
				return _si7L3Basics;
			}

			set
			{
				_si7L3Basics = value;
				NotifyPropertyChanged("Si7L3Basics");
			}
		}
		public SI7_L3Basic SelectedL3Basic { get { return _selectedL3Basic; } set { if (value != _selectedL3Basic) { L3Selected(value); } _selectedL3Basic = value; NotifyPropertyChanged("SelectedL3Basic"); } }

		public ObservableCollection<SI7_L4Basic> Si7L4Basics
		{
			get
			{
				return _si7L4Basics;
			}

			set
			{
				_si7L4Basics = value;
				NotifyPropertyChanged("Si7L4Basics");
			}
		}
		/// <summary>
		/// There is no change check and no fetch here because L4 is the last location level; every
		/// assignment re-evaluates the button through pcSelected.
		/// </summary>
		public SI7_L4Basic SelectedL4Basic { get { return _selectedL4Basic; } set { _selectedL4Basic = value; pcSelected(); NotifyPropertyChanged("SelectedL4Basic"); } }

		public ObservableCollection<SI7_EquipmentGroup> Si7EquipmentGroups
		{
			get
			{
				return _si7EquipmentGroups;
			}

			set
			{
				_si7EquipmentGroups = value;
				NotifyPropertyChanged("Si7EquipmentGroups");
			}
		}
		public SI7_EquipmentGroup SelectedEquipmentGroup { get { return _selectedEquipmentGroup; } set { if (value != _selectedEquipmentGroup) { EquipmentGroupSelected(value); } _selectedEquipmentGroup = value; NotifyPropertyChanged("SelectedEquipmentGroup"); } }

		public ObservableCollection<SI7_EquipmentStyle> Si7EquipmentStyles
		{
			get
			{
				return _si7EquipmentStyles;
			}

			set
			{
				_si7EquipmentStyles = value;
				NotifyPropertyChanged("Si7EquipmentStyles");
			}
		}
		public SI7_EquipmentStyle SelectedEquipmentStyle { get { return _selectedEquipmentStyle; } set { if (value != _selectedEquipmentStyle) { EquipmentStyleSelected(value); } _selectedEquipmentStyle = value; NotifyPropertyChanged("SelectedEquipmentStyle"); } }

		public ObservableCollection<SI7_ProblemCode> Si7ProblemCodes
		{
			get
			{
				return _si7ProblemCodes;
			}

			set
			{
				_si7ProblemCodes = value;
				NotifyPropertyChanged("Si7ProblemCodes");
			}
		}
		/// <summary>
		/// Like L4, each assignment only re-checks whether the button can show.
		/// </summary>
		public SI7_ProblemCode SelectedProblemCode { get { return _selectedProblemCode; } set { _selectedProblemCode = value; pcSelected(); NotifyPropertyChanged("SelectedProblemCode"); } }

		public bool IsCurrencyCodes { get => _isCurrencyCodes; set { _isCurrencyCodes = value; NotifyPropertyChanged("IsCurrencyCodes"); } }
		public ObservableCollection<string> SI7CurrencyCodes
		{
			get
			{
				return _si7CurrencyCodes;
			}

			set
			{
				_si7CurrencyCodes = value;
				NotifyPropertyChanged("SI7CurrencyCodes");
			}
		}

		/// <summary>
		/// Assigning an empty string (as ResetWorkOrderPage does) hides the button again whenever
		/// currency codes are configured.
		/// </summary>
		public string SelectedCurrencyCode { get => _selectedCurrencyCode; set { _selectedCurrencyCode = value; pcSelected(); NotifyPropertyChanged("SelectedCurrencyCode"); } }

		#endregion Properties

		#region ICommands

		public AnimatedPanelVMBase WorkOrderAnimation { get; set; }
		/// <summary>
		/// A new Command is built on each read of this property.
		/// </summary>
		public ICommand CreateWorkOrderCommand { get => new Command(CreateWorkOrder); }

		#endregion ICommands


		#region Constructors

		/// <summary>
		/// Both other constructors chain here, so WorkOrderAnimation is set before
		/// AnimateCreateWorkOrderButton can use it.
		/// </summary>
		public CreateSI7WorkOrdersVM()
		{
			WorkOrderAnimation = new AnimatedPanelVMBase { AnimationDuration = 500, CanExpandPanel = true };
		}
		/// <summary>
		/// No login happens on this path, so nothing loads and the message is always "Location Not
		/// Found.".
		/// </summary>
		public CreateSI7WorkOrdersVM(int moduleId, int moduleContentId) : this()
		{
			
			_moduleId = moduleId;
			_moduleContentId = moduleContentId;
			CanCreateWorkOrder = false;
			Message = CanCreateWorkOrder ? "" : "Location Not Found.";
			LoadingSI7Data = false;
		}

		/// <summary>
		/// Null DTOs leave the ids at 0, and then Si7Login's guard skips the login. Si7Login is
		/// async void, so the constructor returns before the login completes.
		/// </summary>
		public CreateSI7WorkOrdersVM(ModuleHydratedDTO hydratedModule, ModuleContentHydratedDTO hydratedModuleContent) : this()
		{
			
			_hydratedModule = hydratedModule;
			_moduleId = hydratedModule?.Module?.ModuleId ?? 0;
			_hydratedModuleContent = hydratedModuleContent;
			_moduleContentId = hydratedModuleContent?.ModuleContentId ?? 0;
			


			CanCreateWorkOrder = true;
			Message = CanCreateWorkOrder ? "" : "Location Not Found.";
			LoadingSI7Data = false;
			Email = SqlUoW.Sessions.Email;
			Si7Login();
		}


		#endregion Constructors

		#region Commands

		/// <summary>
		/// Missing selections become empty strings so that ValidateWorkOrderData can test them with
		/// IsNullOrWhiteSpace. The L4 site and customer numbers and the currency code may stay
		/// null.
		/// </summary>
		private async void CreateWorkOrder()
		{
			if (_isCreatingWorkOrder) { return;}
			_isCreatingWorkOrder = true;
			try
			{

					SI7WorkOrderDTO sI7WorkOrder = new SI7WorkOrderDTO()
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

				// The equipment group and style are not checked, but a problem code can only be
				// picked from a list that EquipmentStyleSelected filled.
				if (ValidateWorkOrderData(sI7WorkOrder))
				{
					GalralinResponseDTO galralinResponse = null;
					try
					{

						DialogService.ShowLoading("Creating Work Order", "Please Wait", false);
						// The send runs on the thread pool. HideLoading is also called in finally,
						// so the dialog closes even when the call throws.
						await Task.Run(() =>
						{

							
							// Validation passed, so the four location selections and the problem
							// code are non-null (their names or number were non-empty), and these
							// dereferences cannot fail.
							galralinResponse = UoW.SI7WorkOrders.SendSI7Workorder(
														this.Token,
														this.Email,
														_selectedL1Basic.Number,
														_selectedL2Basic.Number,
														_selectedL3Basic.Number,
														_selectedL4Basic.Number,
														_selectedProblemCode.Number,
														sI7WorkOrder.Text,
														sI7WorkOrder);
							DialogService.HideLoading();
						});
					}
					catch (Exception ex)
					{
						UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method CreateWorkOrder.", Ex = ex });
						// An exception is handled the same way as an unsuccessful response: it
						// leads to the generic failure alert below.
						galralinResponse = null;
					}
					finally
					{
						DialogService.HideLoading();
						// On success the page is reset for a new order; on failure the selections
						// are kept so the user can retry.
						if (galralinResponse != null && galralinResponse.IsSuccessful)
						{
							DialogService.PresentOKAlert("Work Order Created ", galralinResponse.Response ?? "", "Ok");
							this.ResetWorkOrderPage();}
						else
						{
							DialogService.PresentOKAlert("Work Order Not Created", "A problem was encountered while creating the work order, ensure that your device is connected to the internet then try creating the work order again. If problems persist, please contact support in regards to this issue.", "Ok");

						}
					}
				
				}
				}
					
			finally
			{
				_isCreatingWorkOrder = false;

			}
			
		}

		#endregion Commands

		#region Methods

		/// <summary>
		/// This method is async void, so a caller cannot await it; its exceptions are caught here.
		/// Both ids must be positive, otherwise nothing happens and the constructor's state stays.
		/// </summary>
		public async void Si7Login()
		{
			try
			{
				if (this._moduleId > 0 && this._moduleContentId > 0)
				{


					this.Message = "Logging in...";
					this.LoadingSI7Data = true;
					// The token must be set before GetGalralinCustomerNumber runs, because every
					// later service call passes it.
					this.Token = await Task.Run(async () => { return await UoW.SI7WorkOrders.SI7_Login(Email); });
					// This call is not awaited: Si7Login returns as soon as the load starts, and
					// that method handles its own errors and ends the loading state.
					GetGalralinCustomerNumber();
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method Si7Login.", Ex = ex });
				// A failed login loads nothing: the loading ends and the location shows as not found.
				CanCreateWorkOrder = false;
				this.Message = "Location Not Found.";
				this.LoadingSI7Data = false;
			}
		}

		/// <summary>
		/// Loads the L1 locations and the equipment groups on a background task. The finally block
		/// then decides CanCreateWorkOrder from whatever was loaded, even if a fetch threw.
		/// </summary>
		private async void GetGalralinCustomerNumber()
		{
			try
			{
				if (this._moduleId > 0 && this._moduleContentId > 0)
				{
					this.Message = "Loading Data";
					this.LoadingSI7Data = true;
					await Task.Run(async () =>
					{
						List<SI7_L1Basic> s1 = await UoW.SI7WorkOrders.SI7_GetL1Basics(Token, Email);
						Si7L1Basics = new ObservableCollection<SI7_L1Basic>(s1.ToList());
						List<SI7_EquipmentGroup> sg = await UoW.SI7WorkOrders.GetEquipmentGroups(Token);
						Si7EquipmentGroups = new ObservableCollection<SI7_EquipmentGroup>(sg);
						// Currency codes are read only when at least one location exists.
						if (Si7L1Basics.Count > 0)
						{
							GetCurrencyCodes();
						}
					});
				}
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method GetGalralinCustomerNumber.", Ex = ex });
			}
			finally
			{
				
				// Both tests are true when at least one L1 entry exists. If the fetch threw,
				// Si7L1Basics is still null and the result is false.
				CanCreateWorkOrder = (Si7L1Basics?.Count ?? 0) > 0 || Si7L1Basics?.Any() == true;
				// A single entry whose name contains "no data found" in any case means no
				// location. For example, one entry named "No Data Found" gives false. A null name
				// gives null == false, which is also false.
				if (Si7L1Basics?.Count == 1)
				{
					if (Si7L1Basics.FirstOrDefault() != null)
					{
						CanCreateWorkOrder = Si7L1Basics.FirstOrDefault().Name?.ToLower().Contains("no data found") == false;
					}
				}
				this.Message = CanCreateWorkOrder ? "" : "Location Not Found.";
				this.LoadingSI7Data = false;
			}
		}
		/// <summary>
		/// The global setting holds comma-separated codes, which are split as they are with no
		/// trimming. For example, "USD,EUR" gives two codes and IsCurrencyCodes true. A missing
		/// setting leaves the list and the flag unchanged; an empty value gives an empty list and
		/// false.
		/// </summary>
		private void GetCurrencyCodes()
		{
			GlobalSetting currenyCodes = SqlUoW.GlobalSettings.GetGlobalSettingByName("SI7 Currency Codes");
			if(currenyCodes!=null)
				{
				SI7CurrencyCodes = new ObservableCollection<string>(); 
				var codes = string.IsNullOrEmpty(currenyCodes.Value) ? null:currenyCodes.Value.Split(',');

				if(codes!=null)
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
		/// The checks run in the order City, Address, Area, Space, ProblemCode. Only the first
		/// missing value shows an alert before returning false.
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
		/// Clearing L1 and the equipment group through their setters runs the null branches of
		/// their handlers, which clear the dependent lists. SelectedProblemCode = null there hides
		/// the button. Each handler runs only if a value was selected.
		/// </summary>
		private void ResetWorkOrderPage()
		{
			SelectedL1Basic = null;
			SelectedEquipmentGroup = null;
			this.WorkOrderDescription = string.Empty;
			this.SelectedCurrencyCode = string.Empty;



		}
		#region SetHierichalValues

		/// <summary>
		/// Dependent lists and selections are cleared before the fetch. L2 and L3 are cleared
		/// through their fields so their handlers don't run; L4 goes through its property so
		/// pcSelected hides the button. If the fetch fails, the lists stay null.
		/// </summary>
		private async void L1Selected(SI7_L1Basic l1Basic)
		{
			if (l1Basic == null)
			{
				Si7L2Basics = null;
				Si7L3Basics = null;
				Si7L4Basics = null;
				AnimateCreateWorkOrderButton();
				return;
			}

			LoadingSI7Data = true;
			Si7L2Basics = null;
			_selectedL2Basic = null;
			Si7L3Basics = null;
			_selectedL3Basic = null;
			Si7L4Basics = null;
			SelectedL4Basic = null;
			try
			{
				List<SI7_L2Basic> s2 = await UoW.SI7WorkOrders.SI7_GetL2Basics(Token, Email, l1Basic.Number);
				Si7L2Basics = new ObservableCollection<SI7_L2Basic>(s2);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method L1Selected.", Ex = ex });
			}
			LoadingSI7Data = false;
		}

		/// <summary>
		/// A null L2 clears L3 through its setter. That runs L3Selected(null), which clears L4 and,
		/// through pcSelected, hides the button.
		/// </summary>
		private async void L2Selected(SI7_L2Basic l2Basic)
		{
			if (l2Basic == null)
			{
				SelectedL3Basic = null;
				AnimateCreateWorkOrderButton();
				return;
			}

			LoadingSI7Data = true;
			Si7L3Basics = null;
			_selectedL3Basic = null;
			Si7L4Basics = null;
			SelectedL4Basic = null;
			try
			{
				List<SI7_L3Basic> s3 = await UoW.SI7WorkOrders.SI7_GetL3Basics(Token, Email, SelectedL1Basic.Number, l2Basic.Number);
				Si7L3Basics = new ObservableCollection<SI7_L3Basic>(s3);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method L2Selected.", Ex = ex });
			}
			LoadingSI7Data = false;
		}

		/// <summary>
		/// The fetch needs all three parent numbers, and both L1 and L2 are already set when an L3
		/// list exists.
		/// </summary>
		private async void L3Selected(SI7_L3Basic l3Basic)
		{
			if (l3Basic == null)
			{
				SelectedL4Basic = null;
				AnimateCreateWorkOrderButton();
				return;
			}

			LoadingSI7Data = true;
			SelectedL4Basic = null;
			Si7L4Basics = null;
			try
			{
				List<SI7_L4Basic> s4 = await UoW.SI7WorkOrders.SI7_GetL4Basics(Token, Email, SelectedL1Basic.Number, SelectedL2Basic.Number, l3Basic.Number);
				Si7L4Basics = new ObservableCollection<SI7_L4Basic>(s4);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method L3Selected.", Ex = ex });
			}
			LoadingSI7Data = false;
		}

		/// <summary>
		/// This only updates the button animation on a null value; a non-null L4 does nothing here.
		/// </summary>
		private void L4Selected(SI7_L4Basic l4Basic)
		{
			if (l4Basic == null)
			{
				AnimateCreateWorkOrderButton();
				return;
			}
		}


		/// <summary>
		/// A new group clears the style and problem code lists. Clearing the problem code through
		/// its setter runs pcSelected, which hides the button.
		/// </summary>
		private async void EquipmentGroupSelected(SI7_EquipmentGroup equipmentGroup)
		{
			if (equipmentGroup == null)
			{
				Si7EquipmentStyles = null;
				Si7ProblemCodes = null;

				SelectedProblemCode = null;
				AnimateCreateWorkOrderButton();

				return;
			}

			LoadingSI7Data = true;

			Si7EquipmentStyles = null;
			Si7ProblemCodes = null;
			SelectedProblemCode = null;
			try
			{
				List<SI7_EquipmentStyle> es = await UoW.SI7WorkOrders.GetEquipmentStyles(Token, equipmentGroup.Number);
				Si7EquipmentStyles = new ObservableCollection<SI7_EquipmentStyle>(es);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method EquipmentGroupSelected.", Ex = ex });
			}
			LoadingSI7Data = false;

		}

		/// <summary>
		/// A new style reloads only the problem codes, which are filtered by the style's number.
		/// </summary>
		private async void EquipmentStyleSelected(SI7_EquipmentStyle equipmentStyle)
		{
			if (equipmentStyle == null)
			{
				SelectedProblemCode = null;
				AnimateCreateWorkOrderButton();

				return;
			}

			LoadingSI7Data = true;

			Si7ProblemCodes = null;
			SelectedProblemCode = null;
			try
			{
				List<SI7_ProblemCode> pc = await UoW.SI7WorkOrders.GetProblemCodes(Token, equipmentStyle.Number);
				Si7ProblemCodes = new ObservableCollection<SI7_ProblemCode>(pc);
			}
			catch (Exception ex)
			{
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateSI7WorkOrdersVM method EquipmentStyleSelected.", Ex = ex });
			}
			LoadingSI7Data = false;
		}
		/// <summary>
		/// The button is enabled only when a problem code and an L4 location are selected and, if
		/// currency codes are configured, one of them is chosen. For example, IsCurrencyCodes true
		/// with SelectedCurrencyCode "" keeps it disabled.
		/// </summary>
		public void pcSelected()
		{
			if ((this._selectedProblemCode == null) || this._selectedL4Basic == null || (IsCurrencyCodes && string.IsNullOrEmpty(this._selectedCurrencyCode)))
			{
				EnableCreateWorkOrderButton = false;
				AnimateCreateWorkOrderButton();
				return;
			}
			EnableCreateWorkOrderButton = true;
			AnimateCreateWorkOrderButton(true);
			

		}

		/// <summary>
		/// ExpandPanel is called only when PanelIsExpanded differs from the wanted state, with a
		/// height of 0 to close or 50 to open. Repeated calls with the same argument do nothing.
		/// </summary>
		private void AnimateCreateWorkOrderButton(bool showButton = false)
		{
			// Close the panel if it's open and the button shouldn't be shown
			if (!showButton && WorkOrderAnimation.PanelIsExpanded)
			{
				WorkOrderAnimation.PanelHeight = 0;
				WorkOrderAnimation.ExpandPanel();
			}

			// Open the panel if it's close and the button should be shown
			if (showButton && !WorkOrderAnimation.PanelIsExpanded)
			{
				WorkOrderAnimation.PanelHeight = 50;
				WorkOrderAnimation.ExpandPanel();
			}
		}

		#endregion
		#endregion Methods

	}
}
