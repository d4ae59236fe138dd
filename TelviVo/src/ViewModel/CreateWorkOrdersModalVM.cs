using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Modal that builds a Galralin work order through cascading pickers. Its string result is the
    /// service's response text, or an empty string when the user submits with nothing chosen.
    /// </summary>
    public class CreateWorkOrdersModalVM : ModalViewModelBase<string>
    {
        #region Class Vars

        /// <summary>Module ID.</summary>
        private int _moduleId;
        /// <summary>Module Content ID.</summary>
        private int _moduleContentId;
        /// <summary>Hydrated module.</summary>
        private ModuleHydratedDTO _hydratedModule;
        /// <summary>Hydrated module content.</summary>
        private ModuleContentHydratedDTO _hydratedModuleContent;
        /// <summary>Galralin module attribute ID.</summary>
        private int _galralinModuleAttributeId;
        /// <summary>Galralin customer number.</summary>
        private string _galralinCustomerNumber;
        /// <summary>Whether the store is a retail location.</summary>
        private bool _isRetail;
        /// <summary>Whether we are loading Galralin data.</summary>
        private bool _loadingGalralinData;
        /// <summary>Whether we can create a work order.</summary>
        private bool _canCreateWorkOrder;
        /// <summary>Whether we can enable the create work order button.</summary>
        private bool _enableCreateWorkOrderButton;
        /// <summary>Return message.</summary>
        private string _message;
        /// <summary>Work order description.</summary>
        private string _workOrderDescription;
        /// <summary>Galralin floors.</summary>
        private ObservableCollection<GalralinFloor> _galralinFloors;
        /// <summary>Selected <see cref="GalralinFloor">floor.</summary>
        private GalralinFloor _selectedFloor;
        /// <summary>Whether the problem area list is enabled.</summary>
        private bool _problemAreaListEnabled;
        /// <summary>Galralin problem areas.</summary>
        private ObservableCollection<GalralinProblemArea> _galralinProblemAreas;
        /// <summary>Selected <see cref="GalralinProblemArea">problem area.</summary>
        private GalralinProblemArea _selectedProblemArea;
        /// <summary>Whether the category list is enabled.</summary>
        private bool _categoryListEnabled;
        /// <summary>Galralin categories.</summary>
        private ObservableCollection<GalralinCategory> _galralinCategories;
        /// <summary>Selected <see cref="GalralinCategory">category.</summary>
        private GalralinCategory _selectedCategory;
        /// <summary>Whether the task list is enabled.</summary>
        private bool _taskListEnabled;
        /// <summary>Galralin tasks.</summary>
        private ObservableCollection<GalralinTask> _galralinTasks;
        /// <summary>Selected <see cref="GalralinTask">task.</summary>
        private GalralinTask _selectedTask;
        /// <summary>Whether we are currently creating a work order.</summary>
        private bool _isCreatingWorkOrder;
        /// <summary>Whether the created work order contains bad values.</summary>
        private bool _invalidValues;

        #endregion

        #region Public Properties

        /// <summary>Whether the store is a retail location.</summary>
        public bool IsRetail
        {
            get { return _isRetail; }
            set { _isRetail = value; NotifyPropertyChanged("IsRetail"); }
        }

        /// <summary>Whether we are loading Galralin data.</summary>
        public bool LoadingGalralinData
        {
            get { return _loadingGalralinData; }
            set { _loadingGalralinData = value; NotifyPropertyChanged("LoadingGalralinData"); }
        }

        /// <summary>Whether we can create a work order.</summary>
        public bool CanCreateWorkOrder
        {
            get { return _canCreateWorkOrder; }
            set { _canCreateWorkOrder = value; NotifyPropertyChanged("CanCreateWorkOrder"); }
        }
        /// <summary>Whether we can enable the create work order button.</summary>
        public bool EnableCreateWorkOrderButton
        {
            get { return _enableCreateWorkOrderButton; }
            set { _enableCreateWorkOrderButton = value; NotifyPropertyChanged("EnableCreateWorkOrderButton"); }
        }

        /// <summary>Return message.</summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyPropertyChanged("Message"); }
        }

        /// <summary>Work order description.</summary>
        public string WorkOrderDescription
        {
            get { return _workOrderDescription; }
            set { _workOrderDescription = value; NotifyPropertyChanged("WorkOrderDescription"); }
        }

        /// <summary>Creates the Galralin work order.</summary>
        public ICommand CreateWorkOrderCommand => new Command(CreateWorkOrder);

        /// <summary>Cancels the current work order.</summary>
        public ICommand CancelWorkOrderCommand => new Command(CancelModal);

        /// <summary>Whether the view model was opened from a modal.</summary>
        public bool IsModalCall { get; set; }

        #endregion Public Properties

        #region Private Properties

        /// <summary>Galralin response</summary>
        private GalralinResponseDTO galralinResponse { get; set; }

        #endregion Private Properties

        #region Drop Downs

        #region Floor

        /// <summary>Galralin floors.</summary>
        public ObservableCollection<GalralinFloor> GalralinFloors
        {
            get { return _galralinFloors; }
            set { _galralinFloors = value; NotifyPropertyChanged("GalralinFloors"); }
        }
        /// <summary>Selected <see cref="GalralinFloor"> floor.</summary>
        public GalralinFloor SelectedFloor
        {
            get
            {
                return _selectedFloor;
            }

            set
            {
                // The cascade runs only on a real change, and before the field is stored.
                // Reassigning the same floor does not reload or clear the lower pickers.
                if (value != _selectedFloor)
                {
                    GalralinFloorSelected(value);
                }

                _selectedFloor = value;
                NotifyPropertyChanged("SelectedFloor");
            }
        }

        #endregion Floor

        #region Problem Area

        /// <summary>Whether the problem area list is enabled.</summary>
        public bool ProblemAreaListEnabled
        {
            get { return _problemAreaListEnabled; }
            set { _problemAreaListEnabled = value; NotifyPropertyChanged("ProblemAreaListEnabled"); }
        }

        /// <summary>Galralin problem areas.</summary>
        public ObservableCollection<GalralinProblemArea> GalralinProblemAreas
        {
            get { return _galralinProblemAreas; }
            set { _galralinProblemAreas = value; NotifyPropertyChanged("GalralinProblemAreas"); }
        }

        /// <summary>Selected <see cref="GalralinProblemArea"> problem area.</summary>
        public GalralinProblemArea SelectedProblemArea
        {
            get
            {
                return _selectedProblemArea;
            }

            set
            {
                if (value != _selectedProblemArea)
                {
                    GalralinProblemAreaSelected(value);
                }

                _selectedProblemArea = value;
                NotifyPropertyChanged("SelectedProblemArea");
            }
        }

        #endregion Problem Area

        #region Category

        /// <summary>Whether the category list is enabled.</summary>
        public bool CategoryListEnabled
        {
            get { return _categoryListEnabled; }
            set { _categoryListEnabled = value; NotifyPropertyChanged("CategoryListEnabled"); }
        }

        /// <summary>Galralin categories.</summary>
        public ObservableCollection<GalralinCategory> GalralinCategories
        {
            get { return _galralinCategories; }
            set { _galralinCategories = value; NotifyPropertyChanged("GalralinCategories"); }
        }

        /// <summary>Selected <see cref="GalralinCategory"> category.</summary>
        public GalralinCategory SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }

            set
            {
                if (value != _selectedCategory)
                {
                    GalralinCategorySelected(value);
                }

                _selectedCategory = value;
                NotifyPropertyChanged("SelectedCategory");
            }
        }

        #endregion Category

        #region Task

        /// <summary>Whether the task list is enabled.</summary>
        public bool TaskListEnabled
        {
            get { return _taskListEnabled; }
            set { _taskListEnabled = value; NotifyPropertyChanged("TaskListEnabled"); }
        }

        /// <summary>Galralin tasks.</summary>
        public ObservableCollection<GalralinTask> GalralinTasks
        {
            get { return _galralinTasks; }
            set { _galralinTasks = value; NotifyPropertyChanged("GalralinTasks"); }
        }

        /// <summary>Selected <see cref="GalralinTask"> Task.</summary>
        public GalralinTask SelectedTask
        {
            get
            {
                return _selectedTask;
            }

            set
            {
                if (value != _selectedTask)
                {
                    GalralinTaskSelected(value);
                }

                _selectedTask = value;

                NotifyPropertyChanged("SelectedTask");
            }
        }

        #endregion

        #endregion Drop Downs

        #region Animations

        public AnimatedPanelVMBase WorkOrderAnimation { get; set; }

        #endregion

        #region Constructor

        public CreateWorkOrdersModalVM()
        {
            // Built in every constructor path through this(), before any picker can call
            // AnimateCreateWorkOrderButton.
            WorkOrderAnimation = new AnimatedPanelVMBase()
            {
                AnimationDuration = 500,
                CanExpandPanel = true
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor so the animation panel exists before any picker
        /// cascade animates the button.
        /// </summary>
        public CreateWorkOrdersModalVM(int moduleId, int moduleContentId) : this()
        {
            _moduleId = moduleId;
            _moduleContentId = moduleContentId;
            // Starts loading without waiting. The constructor returns while data loads in the
            // background.
            GetGalralinCustomerNumber();
        }

        public CreateWorkOrdersModalVM(ModuleHydratedDTO _module, ModuleContentHydratedDTO _moduleContent, bool isModalCall = false) : this()
        {
            // Supplied DTOs are kept, so the loader only queries the ones that are still null.
            _hydratedModule = _module;
            // Ids fall back to 0 when the DTOs are null. The loader then skips the lookup and
            // reports "Location Not Found."
            _moduleId = _module?.Module?.ModuleId ?? 0;
            _hydratedModuleContent = _moduleContent;
            _moduleContentId = _moduleContent?.ModuleContentId ?? 0;
            IsModalCall = isModalCall;
            GetGalralinCustomerNumber();
        }

        #endregion

        #region Methods

        /// <summary>Gets the data needed to create a Galralin Work Order.</summary>
        public async void GetGalralinCustomerNumber()
        {
            try
            {
                // Both ids must be positive. Otherwise nothing loads, and the finally block
                // reports the location as not found.
                if (_moduleId > 0 && _moduleContentId > 0)
                {
                    Message = "Loading Data";
                    LoadingGalralinData = true;

                    await Task.Run(async () =>
                    {
                        #region Get Data

                        if (_hydratedModule == null && _moduleId > 0)
                        {
                            _hydratedModule = await UoW.Modules.GetHydratedModule(_moduleId);
                        }

                        if (_hydratedModuleContent == null && _moduleContentId > 0)
                        {
                            // The lookup is keyed by a single id, and the result is matched again
                            // on that id. Null when no content comes back.
                            _hydratedModuleContent = UoW.ModuleContents.GetModuleContents(new List<int>() { _moduleContentId })?.FirstOrDefault(x => x.ModuleContentId == _moduleContentId);
                        }

                        if (_hydratedModule != null && _hydratedModuleContent != null)
                        {
                            // Takes the first layout that has a tab with a positive attribute id,
                            // then the first tab in that layout with a positive id. Yields 0
                            // when no layout qualifies, which skips the customer-number lookup
                            // below.
                            _galralinModuleAttributeId = _hydratedModule.Module.ModuleLayouts.Where(x => x.Tabs.Any(y => y.GalralinModuleAttributeId != null && y.GalralinModuleAttributeId > 0))?.FirstOrDefault()?.Tabs?.FirstOrDefault(t => t.GalralinModuleAttributeId > 0)?.GalralinModuleAttributeId ?? 0;

                            if (_galralinModuleAttributeId > 0)
                            {
                                // First text value stored for the customer-number attribute. Null
                                // when the content has no such attribute or value.
                                _galralinCustomerNumber = _hydratedModuleContent.ModuleAttributeContents?.FirstOrDefault(x => x.ModuleAttributeId == _galralinModuleAttributeId)
                                                                                                      ?.ModuleAttributeContentVarchars?.FirstOrDefault()?.Value;

                                // Case-insensitive match on the customer number text. For example,
                                // "Store 12" and "MY STORE" are retail, and a null number is not.
                                IsRetail = (_galralinCustomerNumber?.ToLower().Contains("store") == true) ? true : false;

                                // Floors load only for a non-blank customer number. An empty floor
                                // list also leaves the order unable to be created.
                                if (!string.IsNullOrWhiteSpace(_galralinCustomerNumber))
                                {
                                    GalralinFloors = new ObservableCollection<GalralinFloor>(UoW.GalralinWorkOrders.GetFloors(_galralinCustomerNumber));
                                }
                            }
                        }

                        #endregion Get Data
                    });
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in CreateWorkOrdersVM method GetGalralinCustomerNumber." }
                };

                Crashes.TrackError(ex, properties);
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in CreateWorkOrdersVM method GetGalralinCustomerNumber.", Ex = ex });
            }
            finally
            {
                // The finally block also runs when the id guard skips loading or an exception is
                // thrown. Those cases end with creation disabled and "Location Not Found." shown.
                CanCreateWorkOrder = (!string.IsNullOrWhiteSpace(_galralinCustomerNumber) && (GalralinFloors?.Count > 0)) ? true : false;

                Message = (CanCreateWorkOrder) ? "" : "Location Not Found.";
                LoadingGalralinData = false;
            }
        }

        /// <summary>Submits the Galralin work order data.</summary>
        private async void CreateWorkOrder()
        {
            // Blocks a second submission while one is running, for example from a double tap.
            if (_isCreatingWorkOrder)
            {
                return;
            }

            // Stays true unless validation finds floor, area and task all blank. True after a
            // failed check means an alert was shown and the modal stays open. False means nothing
            // was chosen, and the modal is completed with an empty result.
            _invalidValues = true;
            _isCreatingWorkOrder = true;

            // Null selections become empty strings so validation can test every field with
            // IsNullOrWhiteSpace. POC carries the category, which stays empty for non-retail sites
            // and is not validated.
            WorkOrderDTO workOrder = new WorkOrderDTO()
            {
                CustomerNumber = _galralinCustomerNumber ?? String.Empty,
                Floor = SelectedFloor?.Name ?? String.Empty,
                Area = SelectedProblemArea?.Name ?? String.Empty,
                POC = SelectedCategory?.Name ?? String.Empty,
                AltPOC = "Site Tools:1",
                Task = SelectedTask?.Name ?? String.Empty,
                Text = WorkOrderDescription ?? String.Empty
            };

            if (ValidateWorkOrderData(workOrder))
            {
                try
                {
                    DialogService.ShowLoading("Creating Work Order", "Please Wait", false);

                    await Task.Run(() =>
                    {
                        #region Create Work Order

                        // The send runs off the UI thread, and the loading dialog is hidden once
                        // it returns.
                        galralinResponse = UoW.GalralinWorkOrders.SendWorkorder(workOrder);
                        DialogService.HideLoading();

                        // Reset the create work order page in the event the user wants to create another Galralin work order.
                        // The pickers and the button's panel are bound to the page, so this runs on the main thread.
                        Device.BeginInvokeOnMainThread(ResetWorkOrderPage);

                        // If the create work order method is being called from a modal then we need to return data back to the module modal.
                        if (_taskCompletionSource != null)
                        {
                            _taskCompletionSource.SetResult(galralinResponse.Response);

                            // Cleared after use so a later submission from the same page does not
                            // complete the same task again. A TaskCompletionSource accepts only
                            // one result.
                            _taskCompletionSource = null;
                        };

                        #endregion Create Work Order
                    });
                }
                catch (Exception ex)
                {
                    var properties = new Dictionary<string, string>
                    {
                        { "Analytics Message", "Exception in CreateWorkOrdersVM method CreateWorkOrder." }
                    };

                    Crashes.TrackError(ex, properties);
                    UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in CreateWorkOrdersVM method CreateWorkOrder.", Ex = ex });

                    // Drops any earlier response so a failed send leaves no earlier result behind.
                    galralinResponse = null;
                    // A failed send closes the loading dialog and completes the modal with an
                    // empty result, which its caller reports as a work order not created.
                    DialogService.HideLoading();
                    _taskCompletionSource?.SetResult("");
                    _taskCompletionSource = null;
                }
            }
            else if (!_invalidValues)
            {
                await Task.Run(() =>
                {
                    #region Cancel Work Order Creation

                    // Completes the modal with an empty string when the user submitted with
                    // nothing chosen. On the page there is no modal to complete.
                    _taskCompletionSource?.SetResult("");

                    _taskCompletionSource = null;

                    #endregion Cancel Work Order Creation
                });
            }

            ModalClosedCleanly = true;
            _isCreatingWorkOrder = false;
        }

        /// <summary>Validates the work order data.</summary>
        /// <param name="workOrder">Entered work order data.</param>
        private bool ValidateWorkOrderData(WorkOrderDTO workOrder)
        {
            if (string.IsNullOrWhiteSpace(workOrder.Floor) && string.IsNullOrWhiteSpace(workOrder.Area) && string.IsNullOrWhiteSpace(workOrder.Task))
            {
                // With nothing chosen at all, no alert is shown; the caller completes the modal
                // with an empty result instead.
                _invalidValues = false;

                return false;
            }

            if (string.IsNullOrWhiteSpace(workOrder.CustomerNumber))
            {
                DialogService.PresentOKAlert("Customer Number Not Found", "The Galralin customer number was unable to be found, please try creating the work order again. If problems persist, please contact support in regards to this issue.", "Ok");

                return false;
            }

            // Checks run in picker order, so the alert names the first missing choice.
            if (string.IsNullOrWhiteSpace(workOrder.Floor))
            {
                DialogService.PresentOKAlert("No Floor Selected", "You must select a value for the floor before creating a work order.", "Ok");

                return false;
            }

            if (string.IsNullOrWhiteSpace(workOrder.Area))
            {
                DialogService.PresentOKAlert("No Problem Area Selected", "You must select a value for the problem area before creating a work order.", "Ok");

                return false;
            }

            if (string.IsNullOrWhiteSpace(workOrder.Task))
            {
                DialogService.PresentOKAlert("No Task Selected", "You must select a value for the task before creating a work order.", "Ok");

                return false;
            }

            return true;
        }

        /// <summary>Resets the Galralin work order page.</summary>
        private void ResetWorkOrderPage()
        {
            // Clearing the floor cascades through the setters: the problem area, then the
            // category, then the task are set to null, and the create button is hidden.
            SelectedFloor = null;

            // For non-retail sites the category is already null, so its setter sees no change and
            // never clears the task. The task is cleared here instead.
            if (!IsRetail)
            {
                SelectedTask = null;
            }

            WorkOrderDescription = string.Empty;
        }

        #region Filter Methods

        /// <summary>Occurs after the Floor picker has changed.</summary>
        /// <param name="galralinFloor">Selected <see cref="GalralinFloor">Floor.</param>
        public void GalralinFloorSelected(GalralinFloor galralinFloor)
        {
            // A cleared floor clears the problem area, which in turn clears the lower pickers and
            // hides the button.
            if (galralinFloor == null)
            {
                SelectedProblemArea = null;
                ProblemAreaListEnabled = false;
                AnimateCreateWorkOrderButton(false);

                return;
            }

            #region Get the Problem Area picker items.

            // Fetched for the floor chosen.
            GalralinProblemAreas = new ObservableCollection<GalralinProblemArea>(UoW.GalralinWorkOrders.GetProblemAreas(galralinFloor.Id));

            // A new floor always drops the earlier problem area, so lower choices must be made
            // again.
            SelectedProblemArea = null;
            ProblemAreaListEnabled = GalralinProblemAreas?.Count > 0;

            #endregion Get the Problem Area picker items.
        }

        /// <summary>Occurs after the Problem Area picker has changed.</summary>
        /// <param name="galralinProblemArea">Selected <see cref="GalralinProblemArea">Problem Area.</param>
        public void GalralinProblemAreaSelected(GalralinProblemArea galralinProblemArea)
        {
            if (galralinProblemArea == null)
            {
                SelectedCategory = null;
                CategoryListEnabled = false;

                AnimateCreateWorkOrderButton(false);

                return;
            }

            // Retail sites add a category step between problem area and task.
            if (_isRetail)
            {
                #region Retail: Get the Category picker items.

                // Fetched for the problem area chosen.
                GalralinCategories = new ObservableCollection<GalralinCategory>(UoW.GalralinWorkOrders.GetCategories(galralinProblemArea.Id));

                CategoryListEnabled = GalralinCategories?.Count > 0;

                #endregion Retail: Get the Category picker items.

            }
            else
            {
                #region Non-Retail: Get the Task picker items.

                // Non-retail sites skip the category step and load tasks from the problem
                // area chosen. The second argument is false here and true on the category path.
                GalralinTasks = new ObservableCollection<GalralinTask>(UoW.GalralinWorkOrders.GetTasks(galralinProblemArea.Id, false));

                TaskListEnabled = GalralinTasks?.Count > 0;

                #endregion Non-Retail: Get the Task picker items.
            }
        }

        /// <summary>Occurs after the Category picker has changed.</summary>
        /// <param name="galralinCategory">Selected <see cref="GalralinCategory">Category.</param>
        public void GalralinCategorySelected(GalralinCategory galralinCategory)
        {
            if (galralinCategory == null)
            {
                SelectedTask = null;
                TaskListEnabled = false;

                AnimateCreateWorkOrderButton(false);

                return;
            }

            #region Get the Task picker items.

            // Fetched for the category chosen.
            GalralinTasks = new ObservableCollection<GalralinTask>(UoW.GalralinWorkOrders.GetTasks(galralinCategory.Id, true));

            // A new category always drops the earlier task, so the task must be chosen again.
            SelectedTask = null;
            TaskListEnabled = GalralinTasks?.Count > 0;

            #endregion Get the Task picker items.
        }

        /// <summary>Occurs after the Task picker has changed.</summary>
        /// <param name="galralinTask">Selected <see cref="GalralinTask">Task.</param>
        public void GalralinTaskSelected(GalralinTask galralinTask)
        {
            // The button is shown only once a task is chosen; clearing the task hides it again.
            if (galralinTask == null)
            {
                EnableCreateWorkOrderButton = false;
                AnimateCreateWorkOrderButton(false);

                return;
            }

            EnableCreateWorkOrderButton = true;
            AnimateCreateWorkOrderButton(true);
        }

        #endregion Filter Methods

        /// <summary>
        /// Animates the create work order button on and off.
        /// </summary>
        /// <param name="showButton"></param>
        private void AnimateCreateWorkOrderButton(bool showButton = false)
        {
            // Each branch acts only when the panel state differs, so repeated calls with the same
            // value do nothing. Height 0 hides the button and 50 shows it, both through
            // ExpandPanel.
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
        #endregion Methods
    }
}
