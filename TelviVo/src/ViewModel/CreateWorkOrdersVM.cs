/*
 * Drives a step-by-step picker form that builds a Galralin work order for one module content item
 * and sends it. Construction starts GetGalralinCustomerNumber, which loads the module and content,
 * reads the customer number from the attribute linked to a layout tab, and fills the floor list.
 * Each Selected* setter calls its *Selected handler when the value changes. That handler either
 * loads the next list (floor, problem area, then category for retail or straight to task
 * otherwise) or clears the level below, so clearing one choice ripples down the chain. Picking a
 * task reveals the create button, and CreateWorkOrder validates the picks, sends the order on a
 * worker thread and resets the form on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class CreateWorkOrdersVM : ViewModelBase
    {
        private int _moduleId;
        private int _moduleContentId;
        /// <summary>
        /// Either may come from the constructor; GetGalralinCustomerNumber loads whichever is still
        /// null.
        /// </summary>
        private ModuleHydratedDTO _hydratedModule;
        private ModuleContentHydratedDTO _hydratedModuleContent;
        /// <summary>
        /// Id of the module attribute whose first varchar value holds the customer number; 0 when
        /// no layout tab names one.
        /// </summary>
        private int _galralinModuleAttributeId;
        private string _galralinCustomerNumber;
        private bool _isRetail;
        private bool _loadingGalralinData;
        private bool _canCreateWorkOrder;
        private bool _enableCreateWorkOrderButton;
        private string _message;
        private string _workOrderDescription;
        private ObservableCollection<GalralinFloor> _galralinFloors;
        private GalralinFloor _selectedFloor;
        private bool _problemAreaListEnabled;
        private ObservableCollection<GalralinProblemArea> _galralinProblemAreas;
        private GalralinProblemArea _selectedProblemArea;
        private bool _categoryListEnabled;
        private ObservableCollection<GalralinCategory> _galralinCategories;
        private GalralinCategory _selectedCategory;
        private bool _taskListEnabled;
        private ObservableCollection<GalralinTask> _galralinTasks;
        private GalralinTask _selectedTask;
        /// <summary>
        /// Re-entry guard for CreateWorkOrder, true while a send is being awaited.
        /// </summary>
        private bool _isCreatingWorkOrder;


        public bool IsRetail { 
            get => _isRetail;
            set
            {
                _isRetail = value;
                NotifyPropertyChanged(nameof(IsRetail));
            } 
        }

        public bool LoadingGalralinData
        {
            get => _loadingGalralinData;
            set
            {
                _loadingGalralinData = value;
                NotifyPropertyChanged(nameof(LoadingGalralinData));
            }
        }

        public bool CanCreateWorkOrder
        {
            get => _canCreateWorkOrder;
            set
            {
                _canCreateWorkOrder = value;
                NotifyPropertyChanged(nameof(CanCreateWorkOrder));
            }
        }

        public bool EnableCreateWorkOrderButton
        {
            get => _enableCreateWorkOrderButton;
            set
            {
                _enableCreateWorkOrderButton = value;
                NotifyPropertyChanged(nameof(EnableCreateWorkOrderButton));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                NotifyPropertyChanged(nameof(Message));
            }
        }

        public string WorkOrderDescription
        {
            get => _workOrderDescription;
            set
            {
                _workOrderDescription = value;
                NotifyPropertyChanged(nameof(WorkOrderDescription));
            }
        }

        /// <summary>
        /// Each read builds a new Command around CreateWorkOrder, so repeat taps are filtered by
        /// _isCreatingWorkOrder rather than by the command itself.
        /// </summary>
        public ICommand CreateWorkOrderCommand { get => new Command(CreateWorkOrder); }

        //Floor
        public ObservableCollection<GalralinFloor> GalralinFloors
        {
            get => _galralinFloors;
            set
            {
                _galralinFloors = value;
                NotifyPropertyChanged(nameof(GalralinFloors));
            }
        }

        public GalralinFloor SelectedFloor
        {
            get => _selectedFloor;
            set
            {
                // The handler runs only on a real change and before the field is updated, so
                // inside it SelectedFloor still returns the old floor; setting the same floor
                // again does not reload problem areas.
                if (value != _selectedFloor)
                {
                    GalralinFloorSelected(value);
                }

                _selectedFloor = value;
                NotifyPropertyChanged(nameof(SelectedFloor));
            }
        }

        //Problem Area
        public bool ProblemAreaListEnabled
        {
            get => _problemAreaListEnabled;
            set
            {
                _problemAreaListEnabled = value;
                NotifyPropertyChanged(nameof(ProblemAreaListEnabled));
            }
        }

        public ObservableCollection<GalralinProblemArea> GalralinProblemAreas
        {
            get => _galralinProblemAreas;
            set
            {
                _galralinProblemAreas = value;
                NotifyPropertyChanged(nameof(GalralinProblemAreas));
            }
        }

        public GalralinProblemArea SelectedProblemArea
        {
            get => _selectedProblemArea;
            set
            {
                // Same order as SelectedFloor: the handler sees the new value before the field
                // changes, and setting null clears the levels below.
                if (value != _selectedProblemArea)
                {
                    GalralinProblemAreaSelected(value);
                }

                _selectedProblemArea = value;
                NotifyPropertyChanged(nameof(SelectedProblemArea));
            }
        }

        //Category
        public bool CategoryListEnabled
        {
            get => _categoryListEnabled;
            set
            {
                _categoryListEnabled = value;
                NotifyPropertyChanged(nameof(CategoryListEnabled));
            }
        }

        public ObservableCollection<GalralinCategory> GalralinCategories
        {
            get => _galralinCategories;
            set
            {
                _galralinCategories = value;
                NotifyPropertyChanged(nameof(GalralinCategories));
            }
        }

        public GalralinCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // Only a changed category reloads tasks; setting null when it is already null
                // triggers nothing, which matters in non-retail mode where no category is ever
                // picked.
                if (value != _selectedCategory)
                {
                    GalralinCategorySelected(value);
                }

                _selectedCategory = value;
                NotifyPropertyChanged(nameof(SelectedCategory));
            }
        }

        //Task
        public bool TaskListEnabled
        {
            get => _taskListEnabled;
            set
            {
                _taskListEnabled = value;
                NotifyPropertyChanged(nameof(TaskListEnabled));
            }
        }

        public ObservableCollection<GalralinTask> GalralinTasks
        {
            get => _galralinTasks;
            set
            {
                _galralinTasks = value;
                NotifyPropertyChanged(nameof(GalralinTasks));
            }
        }

        public GalralinTask SelectedTask
        {
            get => _selectedTask;
            set
            {
                // A changed task shows or hides the create button through GalralinTaskSelected.
                if (value != _selectedTask)
                {
                    GalralinTaskSelected(value);
                }

                _selectedTask = value;
                NotifyPropertyChanged(nameof(SelectedTask));
            }
        }


        /// <summary>
        /// Panel holding the create button; AnimateCreateWorkOrderButton sets its height and
        /// toggles it.
        /// </summary>
        public AnimatedPanelVMBase WorkOrderAnimation { get; set; }


        //Constructors
        public CreateWorkOrdersVM()
        {
            // Every other constructor chains here, so WorkOrderAnimation exists before any
            // selection handler calls AnimateCreateWorkOrderButton.
            WorkOrderAnimation = new AnimatedPanelVMBase { AnimationDuration = 500, CanExpandPanel = true };
        }

        public CreateWorkOrdersVM(int moduleId, int moduleContentId) : this()
        {
            _moduleId = moduleId;
            _moduleContentId = moduleContentId;

            // GetGalralinCustomerNumber is async void, so the constructor returns while data is
            // still loading; LoadingGalralinData reports that state to the view.
            GetGalralinCustomerNumber();
        }

        public CreateWorkOrdersVM(ModuleHydratedDTO hydratedModule, ModuleContentHydratedDTO hydratedModuleContent) : this()
        {
            _hydratedModule = hydratedModule;
            // A null module or content gives id 0, which makes GetGalralinCustomerNumber skip
            // loading and end with "Location Not Found.".
            _moduleId = hydratedModule?.Module?.ModuleId ?? 0;

            _hydratedModuleContent = hydratedModuleContent;
            _moduleContentId = hydratedModuleContent?.ModuleContentId ?? 0;

            GetGalralinCustomerNumber();
        }

        //Methods
        private async void CreateWorkOrder()
        {
            // A second tap while a send is awaited returns here; the flag is cleared at the end of
            // the method, including when validation fails.
            if(_isCreatingWorkOrder){
                return;
            }

            _isCreatingWorkOrder = true;

            // Missing picks become empty strings so ValidateWorkOrderData can reject them with a
            // blank check. The category name goes into POC, and AltPOC is the same fixed literal
            // on every order.
            WorkOrderDTO workOrder = new WorkOrderDTO
            {
                CustomerNumber = _galralinCustomerNumber ?? string.Empty,
                Floor = SelectedFloor?.Name ?? string.Empty,
                Area = SelectedProblemArea?.Name ?? string.Empty,
                POC = SelectedCategory?.Name ?? string.Empty,
                AltPOC = "Site Tools:1",
                Task = SelectedTask?.Name ?? string.Empty,
                Text = WorkOrderDescription ?? string.Empty
            };

            if (ValidateWorkOrderData(workOrder))
            {
                GalralinResponseDTO galralinResponse = null;

                try
                {
                    DialogService.ShowLoading("Creating Work Order", "Please Wait", false);

                    // The send runs on a worker thread. The 250 ms delay before returning keeps
                    // the loading dialog up at least that long after the send finishes.
                    galralinResponse = await Task.Run(async () =>
                    {
                        GalralinResponseDTO response = UoW.GalralinWorkOrders.SendWorkorder(workOrder);
                        await Task.Delay(250);
                        return response;
                    });

                }
                catch (Exception e)
                {
                    //Capture Full Error in App Center
                    var properties = new Dictionary<string, string> {
                                                                        { "Analytics Message", "Exception in CreateWorkOrdersVM method CreateWorkOrder." },
                                                                    };
                    Crashes.TrackError(e, properties);

                    //Capture Full Error in Database Log
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateWorkOrdersVM method CreateWorkOrder.", Ex = e });

                    // A failed send leaves the response null, so the finally block shows the
                    // failure alert.
                    galralinResponse = null;
                }
                finally
                {
                    // The loading dialog is hidden before either alert, and the form is reset only
                    // when the service reports success.
                    DialogService.HideLoading();

                    if (galralinResponse != null && galralinResponse.IsSuccessful)
                    {
                        DialogService.PresentOKAlert("Work Order Created","Work Order # " + galralinResponse.Response, "Ok");
                        ResetWorkOrderPage();
                    }
                    else
                    {
                        DialogService.PresentOKAlert("Work Order Not Created", "A problem was encountered while creating the work order, ensure that your device is connected to the internet then try creating the work order again. If problems persist, please contact support in regards to this issue.", "Ok");
                    }
                }

            }

            _isCreatingWorkOrder = false;
        }


        private async void GetGalralinCustomerNumber()
        {
            try
            {
                // Both ids must be positive; otherwise nothing loads and the finally block marks
                // the page as unable to create orders.
                if (_moduleId > 0 && _moduleContentId > 0)
                {
                    Message = "Loading Data";
                    LoadingGalralinData = true;

                    await Task.Run(async () =>
                    {
                        // Only the parts not supplied to the constructor are fetched here.
                        if (_hydratedModule == null && _moduleId > 0)
                        {
                            _hydratedModule = await UoW.Modules.GetHydratedModule(_moduleId);
                        }

                        if (_hydratedModuleContent == null && _moduleContentId > 0)
                        {
                            _hydratedModuleContent = UoW.ModuleContents.GetModuleContents(new List<int> { _moduleContentId })?.FirstOrDefault(x => x.ModuleContentId == _moduleContentId);
                        }

                        if (_hydratedModule != null && _hydratedModuleContent != null)
                        {
                            //Set Galralin Customer Number
                            _galralinModuleAttributeId = _hydratedModule.Module.ModuleLayouts.Where(x => x.Tabs.Any(y => y.GalralinModuleAttributeId > 0 && y.GalralinModuleAttributeId != null)).FirstOrDefault()?.Tabs?.FirstOrDefault(t => t.GalralinModuleAttributeId > 0)?.GalralinModuleAttributeId ?? 0;

                            if (_galralinModuleAttributeId > 0)
                            {
                                // The first content row for that attribute, then its first varchar
                                // value; any missing link yields null.
                                _galralinCustomerNumber = _hydratedModuleContent.ModuleAttributeContents.FirstOrDefault(x => x.ModuleAttributeId == _galralinModuleAttributeId)?.ModuleAttributeContentVarchars?.FirstOrDefault()?.Value;
                                // Retail is set when the customer number contains "store" in any
                                // letter case, so "Store 12" gives true and a null number gives
                                // false. Retail adds the category step between problem area and
                                // task.
                                IsRetail = _galralinCustomerNumber?.ToLower().Contains("store") ?? false;

                                if (!string.IsNullOrWhiteSpace(_galralinCustomerNumber))
                                {
                                    GalralinFloors = new ObservableCollection<GalralinFloor>(UoW.GalralinWorkOrders.GetFloors(_galralinCustomerNumber));
                                }
                            }
                        }
                    });

                }
            }
            catch (Exception e)
            {
                //Capture Full Error in App Center
                var properties = new Dictionary<string, string> {
                                                                    { "Analytics Message", "Exception in CreateWorkOrdersVM method GetGalralinCustomerNumber." },
                                                                };
                Crashes.TrackError(e, properties);

                //Capture Full Error in Database Log
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in CreateWorkOrdersVM method GetGalralinCustomerNumber.", Ex = e });
            }
            finally
            {
                // Creating needs a non-blank customer number and at least one floor; a null floor
                // list compares as false. Example: a number is found but GetFloors returns
                // nothing, so this is false and the message reads "Location Not Found.".
                CanCreateWorkOrder = !string.IsNullOrWhiteSpace(_galralinCustomerNumber) && GalralinFloors?.Count > 0;
                Message = CanCreateWorkOrder ? "" : "Location Not Found.";

                LoadingGalralinData = false;
            }
        }

        /// <summary>
        /// Checks customer number, floor, problem area and task in that order, alerts only on the
        /// first blank one and returns false. POC and the description are not checked, so a
        /// non-retail order passes with an empty POC.
        /// </summary>
        private bool ValidateWorkOrderData(WorkOrderDTO workOrder)
        {
            if (string.IsNullOrWhiteSpace(workOrder.CustomerNumber))
            {
                DialogService.PresentOKAlert("Customer Number Not Found", "The Galralin customer number was unable to be found, please try creating the work order again. If problems persist, please contact support in regards to this issue.", "Ok");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(workOrder.Floor))
            {
                DialogService.PresentOKAlert("No Floor Selected", "You must select a value for the floor before creating a work order.", "Ok");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(workOrder.Area))
            {
                DialogService.PresentOKAlert("No Problem Area Selected", "You must select a value for the problem area before creating a work order.", "Ok");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(workOrder.Task))
            {
                DialogService.PresentOKAlert("No Task Selected", "You must select a value for the task before creating a work order.", "Ok");
                return false;
            }

            return true;
        }

        private void ResetWorkOrderPage()
        {
            // Clearing the floor ripples through the setters: problem area, then category, then
            // task become null and the create button hides.
            SelectedFloor = null;

            // In non-retail mode the category is already null, so the ripple stops there and never
            // reaches the task; the task is cleared here instead. In retail mode the ripple
            // already clears it.
            if (!IsRetail)
            {
                SelectedTask = null;
            }

            WorkOrderDescription = string.Empty;
        }


        private void GalralinFloorSelected(GalralinFloor galralinFloor)
        {
            //If no floor is selected
            if (galralinFloor == null)
            {
                SelectedProblemArea = null;
                ProblemAreaListEnabled = false;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                //Load the floor's problem areas
                GalralinProblemAreas = new ObservableCollection<GalralinProblemArea>(UoW.GalralinWorkOrders.GetProblemAreas(galralinFloor.Id));

                // A new floor always drops the previous problem area, which cascades the lower
                // levels to null before the new list is enabled.
                SelectedProblemArea = null;
                ProblemAreaListEnabled = GalralinProblemAreas?.Count > 0;
            }
        }

        private void GalralinProblemAreaSelected(GalralinProblemArea galralinProblemArea)
        {
            //If no problem area is selected
            if (galralinProblemArea == null)
            {
                SelectedCategory = null;
                CategoryListEnabled = false;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                // Retail goes from problem area to category to task; otherwise tasks are loaded
                // straight from the problem area id, with false as the second argument.
                if (_isRetail)
                {
                    //Load the problem area's categories
                    GalralinCategories = new ObservableCollection<GalralinCategory>(UoW.GalralinWorkOrders.GetCategories(galralinProblemArea.Id));
                    CategoryListEnabled = GalralinCategories?.Count > 0;
                }
                else
                {
                    //Load the problem area's tasks
                    GalralinTasks = new ObservableCollection<GalralinTask>(UoW.GalralinWorkOrders.GetTasks(galralinProblemArea.Id, false));
                    TaskListEnabled = GalralinTasks?.Count > 0;
                }
            }
        }

        private void GalralinCategorySelected(GalralinCategory galralinCategory)
        {
            //If no category is selected
            if (galralinCategory == null)
            {
                // Clearing the category clears the task, which also hides the button through
                // GalralinTaskSelected.
                SelectedTask = null;
                TaskListEnabled = false;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                //Load the category's tasks
                // Tasks here are fetched by category id with true, unlike the non-retail path,
                // which uses the problem area id.
                GalralinTasks = new ObservableCollection<GalralinTask>(UoW.GalralinWorkOrders.GetTasks(galralinCategory.Id, true));

                // Dropping the old task keeps the create button hidden until a task from the new
                // list is picked.
                SelectedTask = null;
                TaskListEnabled = GalralinTasks?.Count > 0;
            }
        }

        private void GalralinTaskSelected(GalralinTask galralinTask)
        {
            //If no task is selected
            if (galralinTask == null)
            {
                // Only a non-null task enables the create button and reveals its panel.
                EnableCreateWorkOrderButton = false;
                AnimateCreateWorkOrderButton();
            }
            else
            {
                EnableCreateWorkOrderButton = true;
                AnimateCreateWorkOrderButton(true);
            }
        }

        private void AnimateCreateWorkOrderButton(bool showButton = false)
        {
            // ExpandPanel is called after the target height is set: 0 to collapse, 50 to reveal. A
            // call that matches the current expanded state does nothing, so the repeated hide
            // calls made during a cascade have no further effect.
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
    }
}
