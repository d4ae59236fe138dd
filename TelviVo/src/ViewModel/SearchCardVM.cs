/*
 * Backs the search card: it loads the user's modules, picks a default module, and builds either a
 * single-query simple search or a list of advanced conditions from the module's stored report.
 * Choosing a module rebuilds the card through SelectedModuleChanged and BuildSeachCard, and also
 * refreshes scan-button permission. Search turns the current mode's input into a
 * ModuleContentSearchRequest and pushes a SearchResultsVM. A barcode scan fills the conditions
 * (Location module) or the simple query (other modules) with the scanned text, sets _isScanning so
 * Search joins conditions with Or, and then calls Search. MessagingCenter subscriptions made in
 * the constructor let other view models start a scan, reset fields or trigger cleanup, and
 * CleanupPage removes all four.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.Constants;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Inherits card state (CardIsVisible, CardIsLoading, CardType) and the UoW, SqlUoW and service
    /// accessors from CardBase.
    /// </summary>
    public class SearchCardVM : CardBase
    {
        private ObservableCollection<ModuleHydratedDTO> _hydratedModules;

        /// <summary>
        /// Holds the modules loaded by GetDataForCard; it is refilled only when null or empty, so a
        /// reset keeps the same list.
        /// </summary>
        public ObservableCollection<ModuleHydratedDTO> HydratedModules
        {
            get => _hydratedModules;
            set
            {
                _hydratedModules = value;
                this.NotifyPropertyChanged("HydratedModules");
            }
        }

        /// <summary>
        /// Builds a new collection on every read, keeping only modules with at least one attribute
        /// marked IsMobileSearch.
        /// </summary>
        public ObservableCollection<ModuleHydratedDTO> SearchModules
        {
            get => new ObservableCollection<ModuleHydratedDTO>(_hydratedModules.Where(x => x.Module.ModuleAttributes.Any(ma => ma.IsMobileSearch)));
        }

        private ModuleHydratedDTO _selectedModule;
        public ModuleHydratedDTO SelectedModule
        {
            get => _selectedModule;
            // SelectedModuleChanged runs before the field is assigned, so the rebuild works from
            // the argument rather than from the property. Setting null or re-setting the same
            // module skips the rebuild, but it still raises the change and re-runs the permission
            // check.
            set
            {
                if (value != null && value != _selectedModule)
                {
                    this.SelectedModuleChanged(value);
                }

                _selectedModule = value;

                this.NotifyPropertyChanged("SelectedModule");
                this.CheckForScanPermissions();
            }
        }
        private bool _scanButtonVisible;
        /// <summary>
        /// CheckForScanPermissions writes the backing field directly and raises this change itself.
        /// </summary>
        public bool ScanButtonVisible
        {
            get => _scanButtonVisible;
            set
            {
                _scanButtonVisible = value;
                this.NotifyPropertyChanged("ScanButtonVisible");
            }
        }

        private bool _isSimpleSearch;
        /// <summary>
        /// This setter does not raise SearchButtonEnabled, so callers that flip the mode raise it
        /// themselves, as SelectedModuleChanged does.
        /// </summary>
        public bool IsSimpleSearch
        {
            get => _isSimpleSearch;
            set
            {
                _isSimpleSearch = value;
                this.NotifyPropertyChanged("IsSimpleSearch");
            }
        }

        private string _simpleSearchQuery;
        public string SimpleSearchQuery
        {
            get => _simpleSearchQuery;
            // Also raises SearchButtonEnabled because the button state depends on this value in
            // simple mode.
            set
            {
                _simpleSearchQuery = value;
                this.NotifyPropertyChanged("SimpleSearchQuery");
                this.NotifyPropertyChanged("SearchButtonEnabled");
            }
        }
        public bool SearchButtonEnabled
        {
            // Advanced mode leaves the button enabled; simple mode needs a query that is not
            // blank. Conditions in advanced mode are checked later, by ValidateSearchInput.
            get => (!IsSimpleSearch || !string.IsNullOrWhiteSpace(SimpleSearchQuery));
        }

        /// <summary>
        /// Request loaded from the module's stored report in BuildSeachCard, or rebuilt by Search
        /// in simple mode; it is the request handed to the results page.
        /// </summary>
        private ModuleContentSearchRequest _searchRequest;
        private ModuleContentSearchRequest _scannedSearchRequest;

        private ObservableCollection<AdvancedSearchConditionListItem> _searchConditions;
        public ObservableCollection<AdvancedSearchConditionListItem> SearchConditions
        {
            get => _searchConditions;
            set
            {
                _searchConditions = value;
                this.NotifyPropertyChanged("SearchConditions");
            }
        }

        /// <summary>
        /// Static, so one search in flight blocks a second Search call from any instance until the
        /// first reaches its finally block.
        /// </summary>
        private static bool _isSearching = false;
        public ICommand SearchCommand { get; protected set; }
        public ICommand RefeshCommand { get; protected set; }
        public ICommand DeleteSingletonCommand { get; protected set; }
        public ICommand DeleteMultipleCommand { get; protected set; }

        private bool _displaySearchMessage;
        public bool DisplaySearchMessage
        {
            get => _displaySearchMessage;
            set
            {
                _displaySearchMessage = value;
                this.NotifyPropertyChanged("DisplaySearchMessage");
            }
        }

        public ICommand ScanBarcodeCommand { get; protected set; }
        /// <summary>
        /// Set by a scan that has a result and cleared inside Search; while set, the request uses
        /// Or and BuildSearchRequest receives isScanning true.
        /// </summary>
        private bool _isScanning;

        /// <summary>
        /// Id of the module treated as the location module; BuildSeachCard keeps advanced mode only
        /// for this id.
        /// </summary>
        private int locationModuleId { get; set; }

        public SearchCardVM() : base()
        {
            try
            {
                // A missing setting falls back to "1"; a present value that is not a whole number
                // throws here and ends in the catch below.
                locationModuleId = int.Parse(SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId")?.Value ?? "1");

                DisplaySearchMessage = false;
                this.CardType = CardType.Search;
                this.SearchCommand = new Command(this.Search);
                this.RefeshCommand = new Command(this.ResetSearchCard);
                this.CardIsVisible = UserConfig.SearchIsVisible;
                this.ScanBarcodeCommand = new Command(this.ScanBarcodeAsync);

                // Loads modules and the default selection now only when the user has the card
                // shown.
                if (CardIsVisible)
                {
                    RefreshCard();
                }

                this.DeleteSingletonCommand = new Command(this.DeleteSingleton);
                this.DeleteMultipleCommand = new Command(this.DeleteMultiple);
                // The bool payload decides whether the search message is displayed.
                MessagingCenter.Subscribe<object, bool>(this, "Connectivity:RefreshSearchCard", (sender, args) => { this.DisplaySearchMessage = args; });
                MessagingCenter.Subscribe<MasterPageVM>(this, "SearchCardVM:StartBarcodeScan", sender => { this.ScanBarcodeAsync(); });
                MessagingCenter.Subscribe<SearchResultsVM>(this, "SearchResultsVM:ResetSearchFields", sender => { this.ResetSearchCardAfterScan(); });
                MessagingCenter.Subscribe<MasterPageVM>(this, "SearchCardVM:CleanPageBarcodeScan", sender => { this.CleanupPage(); });

            }
            catch (Exception ex)
            {
                // Any failure in setup is reported to App Center Crashes and to the local log; the
                // card is left with whatever was set before the throw.
                Dictionary<string, string> analyticsMessageDictionary = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in SearchCardVM() Constructor." }
                };
                Crashes.TrackError(ex, analyticsMessageDictionary);
                this.UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SearchCardVM() Constructor.", Ex = ex });
            }
        }

        /// <summary>
        /// Shows the scan button only when the "Allow Scannable Searches" setting is "true" (any
        /// letter case) and the selected module has at least one attribute marked
        /// IsScannableSearch. When the setting is missing or no module is selected, the button
        /// keeps its previous value and no message is sent.
        /// </summary>
        private void CheckForScanPermissions()
        {
            var globalSettingFields = SqlUoW.GlobalSettings.GetGlobalSettingByName("Allow Scannable Searches");
            if (globalSettingFields != null && SelectedModule != null)
            {
                var scannableFieldCounts = SelectedModule?.Module.ModuleAttributes.Where(x => x.IsScannableSearch).ToList()?.Count;
                _scanButtonVisible = globalSettingFields.Value.ToLower() == "true" && scannableFieldCounts > 0;
                this.NotifyPropertyChanged("ScanButtonVisible");
                // Passes the result on so the master page can match its own scan button.
                MessagingCenter.Send(this, "MasterPageVM:UpdateScanButtonPermissionsAfterSync", _scanButtonVisible);
            }
        }

        /// <summary>
        /// Opens the ZXing scanner page, and on the first non-blank result writes the scanned text
        /// into the search input and runs Search. The scannable field list and the fallback module
        /// are captured when the page opens, so later module changes do not affect this handler.
        /// </summary>
        public void ScanBarcodeAsync()
        {
            var scannableFields = SelectedModule.Module.ModuleAttributes.Where(x => x.IsScannableSearch).ToList();
            var scannableFieldsNames = scannableFields.Select(x => x.Name).ToList();
            // Example: scannable attributes "Tag" and "Serial" give "Scan Configured for Tag,
            // Serial".
            var overlayBottomText = scannableFields.Any() ? $"Scan Configured for {string.Join(", ", scannableFieldsNames.ToArray())}" : $"No Fields configured for scan";

            var globalSettingFields = SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId");
            // Prefers the module whose id equals the "Location ModuleId" setting, falling back to
            // the first loaded module; its attributes are used below to find each scannable field
            // by id.
            var SelectedSearchModule = HydratedModules.FirstOrDefault(m => m.Module.ModuleId == int.Parse(globalSettingFields.Value)) ?? HydratedModules.FirstOrDefault();

            var overlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = false,
                TopText = "Hold your phone up to the barcode",
                BottomText = overlayBottomText
            };

            var scanPage = new ZXingScannerPage(null, overlay){ Title = "Scan Barcode Or QRCode"};
            NavigationService.PushAsync(scanPage);

            scanPage.OnScanResult += (result) =>
            {
                // Stops the camera as soon as a result arrives so the handler is not raised again
                // for the same code.
                scanPage.IsScanning = false;
                // The rest touches bound collections and navigation, so it runs on the UI thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (!string.IsNullOrWhiteSpace(result.Text))
                    {
                        _isScanning = true;
                        scanPage.IsAnalyzing = false;
                        scanPage = null;
                        // Conditions added only for this scan; they are removed again once Search
                        // has been called.
                        var temperaryConditions = new ObservableCollection<AdvancedSearchConditionListItem>();
                        foreach (var field in scannableFields)
                        {
                            // The Location module gets per-field conditions; every other module
                            // turns the scan into a simple-text query.
                            if(this._selectedModule.Module.Name == "Location")
                            {
                                if (_searchConditions == null)
                                {
                                    SearchConditions = new ObservableCollection<AdvancedSearchConditionListItem>();
                                }
                                // A field already present in the conditions only has its text
                                // replaced, and no new condition is built.
                                var item = _searchConditions.FirstOrDefault(x => x.ModuleAttributeName == field.Name);
                                if(item is object)
                                {
                                    item.TextValue = result.Text;
                                    continue;
                                }
                                // Matches the field by id among the fallback module's scannable
                                // attributes; if there is no match, the field adds nothing.
                                var moduleAtt = SelectedSearchModule.Module.ModuleAttributes.FirstOrDefault(sa => sa.IsScannableSearch && sa.ModuleAttributeId == field.ModuleAttributeId);
                                if(moduleAtt is object)
                                {
                                    var modeConditionListDTOs = new List<ConditionDTO>();
                                    ConditionDTO modelConditionDTO = null;
                                    modelConditionDTO = new ConditionDTO();
                                    modelConditionDTO.ConditionTypeId = (int)ConditionType.ModuleAttributeCondtion;

                                    modelConditionDTO.ModuleAttributeConditions.Add(new ModuleAttributeConditionDTO { ModuleAttributeId = moduleAtt.ModuleAttributeId });

                                    // Text fields use a Like match on the raw scan.
                                    if (moduleAtt.FieldTypeId == (int)FieldType.Text || moduleAtt.FieldTypeId == (int)FieldType.LongText)
                                    {
                                        modelConditionDTO.ConditionValueTypeId = (int)ConditionValueType.String;
                                        modelConditionDTO.OperatorId = (int)Operator.Like;
                                        modelConditionDTO.ConditionValues.Add(new ConditionValueDTO { String = result.Text });
                                    }
                                    else if (moduleAtt.FieldTypeId == (int)FieldType.WholeNumber)
                                    {
                                        int parsedValue;
                                        string scannedValue = result.Text; 
                                        // Prefix and suffix are tested against the raw scan but
                                        // removed from the working copy with Replace, which
                                        // removes every occurrence. Example: prefix "ID-" on
                                        // "ID-42" leaves "42".
                                        if (String.IsNullOrEmpty(moduleAtt.Prefix) == false && result.Text.StartsWith(moduleAtt.Prefix))
                                        {
                                            scannedValue = scannedValue.Replace(moduleAtt.Prefix, "");
                                        }
                                        if (String.IsNullOrEmpty(moduleAtt.Suffix) == false && result.Text.EndsWith(moduleAtt.Suffix))
                                        {
                                            scannedValue = scannedValue.Replace(moduleAtt.Suffix, "");
                                        }
                                        // Currency style with the invariant culture accepts group
                                        // separators and a leading sign, so "1,234" parses to
                                        // 1234. Text that still fails is kept as a String value
                                        // with a null Int.
                                        if (Int32.TryParse(scannedValue, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out parsedValue))
                                        {
                                            modelConditionDTO.ConditionValueTypeId = (int)ConditionValueType.Int;
                                            modelConditionDTO.ConditionValues.Add(new ConditionValueDTO { Int = parsedValue });
                                            modelConditionDTO.OperatorId = (int)Operator.Equals;
                                        }
                                        else
                                        {
                                            modelConditionDTO.ConditionValueTypeId = (int)ConditionValueType.Int;
                                            modelConditionDTO.ConditionValues.Add(new ConditionValueDTO { Int = null, String = result.Text });
                                            modelConditionDTO.OperatorId = (int)Operator.Equals;
                                        }
                                    }
                                    else if (moduleAtt.FieldTypeId == (int)FieldType.Decimal)
                                    {
                                        decimal parsedValue;
                                        string scannedValue = result.Text;
                                        if (string.IsNullOrEmpty(moduleAtt.Prefix) == false && result.Text.StartsWith(moduleAtt.Prefix))
                                        {
                                            scannedValue = scannedValue.Replace(moduleAtt.Prefix, "");
                                        }
                                        if (string.IsNullOrEmpty(moduleAtt.Suffix) == false && result.Text.EndsWith(moduleAtt.Suffix))
                                        {
                                            scannedValue = scannedValue.Replace(moduleAtt.Suffix, "");
                                        }
                                        // Same stripping and parsing as the whole-number case,
                                        // except that the stripped text, not a parsed number, is
                                        // what is stored in the value.
                                        if (decimal.TryParse(scannedValue, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out parsedValue))
                                        {
                                            modelConditionDTO.OperatorId = (int)Operator.Equals;
                                            modelConditionDTO.ConditionValues.Add(new ConditionValueDTO { Decimal = scannedValue });
                                            modelConditionDTO.ConditionValueTypeId = (int)ConditionValueType.Decimal;
                                        }
                                        else
                                        {
                                            modelConditionDTO.OperatorId = (int)Operator.Equals;
                                            modelConditionDTO.ConditionValues.Add(new ConditionValueDTO { Decimal = null, String = scannedValue });
                                            modelConditionDTO.ConditionValueTypeId = (int)ConditionValueType.Decimal;
                                        }
                                    }
                                    else
                                    {
                                        // Any other field type falls back to a Like match on the
                                        // raw scan.
                                        modelConditionDTO.ConditionValueTypeId = (int)ConditionValueType.String;
                                        modelConditionDTO.OperatorId = (int)Operator.Like;
                                        modelConditionDTO.ConditionValues.Add(new ConditionValueDTO { String = result.Text });
                                    }
                                    modeConditionListDTOs.Add(modelConditionDTO);
                                    // Converts the single condition into a card list item for the
                                    // selected module; only its first item is used.
                                    var scannedCondition = new ObservableCollection<AdvancedSearchConditionListItem>(SearchRequestService.CreateAdvancedSearchConditionListItems(modeConditionListDTOs, this._selectedModule));

                                    if (scannedCondition is ObservableCollection<AdvancedSearchConditionListItem> && scannedCondition.Any())
                                    {
                                        // Inserts ahead of the last existing condition. Three
                                        // items put the new one at index 2. An empty list takes
                                        // it at index 0.
                                        var indexNumber = Math.Max(_searchConditions.Count()-1, 0);
                                        _searchConditions.Insert(indexNumber, scannedCondition.FirstOrDefault());
                                        temperaryConditions.Add(scannedCondition.FirstOrDefault());
                                    }
                                    // Sets the inserted item's text to the scan so the card shows
                                    // what was read.
                                    var item2 = _searchConditions.FirstOrDefault(x => x.ModuleAttributeName == field.Name);
                                    if(item2 is object)
                                    {
                                        item2.TextValue = result.Text;
                                        continue;
                                    }

                                }
                            }
                            else
                            {
                                // Sets the backing field directly, so no change notification is
                                // raised for the query before Search reads it.
                                this.IsSimpleSearch = true;
                                this._simpleSearchQuery = result.Text;
                                continue;
                            }
                        }

                        // Search runs without awaiting until its navigation call, so the temporary
                        // conditions are already in the request before they are taken off the card
                        // below.
                        this.Search();
                        foreach(var tempItem in temperaryConditions)
                        {
                            this._searchConditions.Remove(tempItem);
                        }
                    }

                });
            };
        }

        /// <summary>
        /// Loads the module list and the default selection while CardIsLoading is set; the finally
        /// block always clears the flag, even after an error.
        /// </summary>
        public void GetDataForCard()
        {
            try
            {
                this.CardIsLoading = true;
                this.CardIsVisible = UserConfig.SearchIsVisible;
                if (this.CardIsVisible)
                {
                    // Only modules that have at least one survey are offered.
                    if (this.HydratedModules == null || this.HydratedModules.Count == 0)
                    {
                        this.HydratedModules = new ObservableCollection<ModuleHydratedDTO>(
                            this.UoW.Modules.GetModulesForUser().Where(x => x.Module.ModuleSurveys.Any()));
                    }

                    // Assigning a module here goes through the setter, which rebuilds the
                    // conditions and checks scan permission. An existing selection is kept
                    // unchanged.
                    if (this.SelectedModule == null)
                    {
                        var globalSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId");
                        this.SelectedModule = this.HydratedModules.FirstOrDefault(m => m.Module.ModuleId == int.Parse(globalSetting.Value)) ?? this.HydratedModules.FirstOrDefault();
                    }
                }
                else
                {
                    // CardIsVisible is false on this path, so ResetSearchCard does not call back
                    // into this method.
                    this.ResetSearchCard();
                }
            }
            catch (Exception ex)
            {
                Dictionary<string, string> analyticsMessageDictionary = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in SearchCardVM:GetDataForCard method." }
                };
                Crashes.TrackError(ex, analyticsMessageDictionary);
                this.UoW.Logs.LogMessage(new LogDTO { Ex = ex, Message = "Exception in SearchCardVM:GetDataForCard method." });
            }
            finally
            {
                this.CardIsLoading = false;
            }
        }

        /// <summary>
        /// fullRefresh is not used; every refresh goes through GetDataForCard.
        /// </summary>
        public override void RefreshCard(bool fullRefresh = false)
        {
            this.GetDataForCard();
        }

        /// <summary>
        /// Clears the query through its setter, which also raises SearchButtonEnabled.
        /// </summary>
        private async void DeleteSingleton()
        {
            await Task.Run(() => { return SimpleSearchQuery = string.Empty; });
        }

        private async void DeleteMultiple()
        {
            await Task.Run(() => { return; });
        }


        /// <summary>
        /// Validates input, assembles the request for the current mode, and opens the results page.
        /// The static _isSearching guard drops calls made while another search is running, and
        /// every exit, including a failed validation, reaches the finally block that clears it.
        /// </summary>
        private async void Search()
        {
            try
            {
                if (_isSearching)
                {
                    return;
                }

                _isSearching = true;
                if (!this.ValidateSearchInput())
                {
                    NotificationService.DialogService.PresentOKAlert("Search Failed", "Please enter a search term and then try searching again.", "Ok");
                    return;
                }

                // Adds the module's primary attribute to the request's display fields when a
                // request already exists and does not list it yet.
                var primaryModuleAttribute = SelectedModule.Module.ModuleAttributes.FirstOrDefault(x => x.IsPrimaryAttribute);
                //add the primary attribute to search request if its not already there
                if (primaryModuleAttribute != null && this._searchRequest != null)//make sure we have a search request before accessing its display fields
                {
                    if (!this._searchRequest.DisplayFields.Any(x => x.ModuleAttributeId == primaryModuleAttribute.ModuleAttributeId))
                    {
                        this._searchRequest.DisplayFields.Add(new DisplayFieldDTO { ModuleAttributeId = primaryModuleAttribute.ModuleAttributeId });
                    }
                }

                if (IsSimpleSearch)
                {
                    // Simple mode always starts a fresh request for page 1 with 25 rows; only
                    // conditions on an attribute named "Status" are carried over from the card.
                    this._searchRequest = SearchRequestService.BuildSearchRequest(this.SelectedModule, this.SimpleSearchQuery, page: 1, pageSize: 25, isScanning: _isScanning);
                    foreach (var item in this._searchConditions ?? Enumerable.Empty<AdvancedSearchConditionListItem>())
                    {
                        if (item.SelectedModuleAttribute.Name.Equals("Status", StringComparison.OrdinalIgnoreCase))
                        {
                            this._searchRequest.Filter.Conditions.Add(SearchRequestService.FormatConditionValuesForSearch(item.Condition));
                        }
                    }
                }
                else
                {
                    // Advanced mode reuses the report's request, resetting it to page 1 and
                    // rebuilding its conditions from the card.
                    this._searchRequest.Page = 1;
                    this._searchRequest.Filter.Conditions.Clear();

                    foreach (var item in this._searchConditions)
                    {
                        // A condition is sent only when it has values, every value counts as
                        // filled for its value type, and the first value's String is not blank.
                        if (item.Condition.ConditionValues.Count > 0 && item.Condition.ConditionValues.All(x => SearchRequestService.ConditionHasValue(x, (ConditionValueType)item.Condition.ConditionValueTypeId.Value)) && !string.IsNullOrWhiteSpace(item.Condition.ConditionValues.FirstOrDefault().String))
                        {
                            this._searchRequest.Filter.Conditions.Add(SearchRequestService.FormatConditionValuesForSearch(item.Condition));
                        }

                        // Conditions on "Status", "Location Status" or "LocationStatus" (any
                        // letter case) are added here without the value check above.
                        if (item.SelectedModuleAttribute.Name.Equals("Status", StringComparison.OrdinalIgnoreCase) || "Location Status".Equals(item.SelectedModuleAttribute.Name, StringComparison.OrdinalIgnoreCase) || "LocationStatus".Equals(item.SelectedModuleAttribute.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            this._searchRequest.Filter.Conditions.Add(SearchRequestService.FormatConditionValuesForSearch(item.Condition));
                        }
                    }
                }

                // Scan and simple searches match on any condition; advanced searches require all
                // of them.
                if (this._isScanning || IsSimpleSearch)
                {
                    this._searchRequest.Filter.LogicalOperatorId = (int)LogicalOperator.Or;
                }
                else
                {
                    this._searchRequest.Filter.LogicalOperatorId = (int)LogicalOperator.And;
                }
                // Cleared before navigating so the next manual search uses And again.
                this._isScanning = false;
                await NavigationService.PushAsync(new SearchResultsVM(this._searchRequest, this._selectedModule), $"{this._selectedModule.Module.Name} Search Results", false);
            }
            catch (Exception ex)
            {
                Dictionary<string, string> analyticsMessageDictionary = new Dictionary<string, string>
                {
                    { "Analytics Message", "Exception in SearchCardVM:Search." }
                };
                Crashes.TrackError(ex, analyticsMessageDictionary);
                this.UoW.Logs.LogMessage(new LogDTO { Ex = ex, Message = "Exception in SearchCardVM:Search." });
                NotificationService.DialogService.PresentOKAlert("Search Failed", "An error was encountered while performing the search, please try again.", "Ok");
            }
            finally
            {
                _isSearching = false;
            }
        }

        /// <summary>
        /// Simple mode needs a selected module and a query that is not blank. Advanced mode needs
        /// at least one condition whose values all count as filled; a null list fails validation.
        /// </summary>
        private bool ValidateSearchInput()
        {
            if (this.IsSimpleSearch)
            {
                return this.SelectedModule != null && !string.IsNullOrWhiteSpace(this.SimpleSearchQuery);
            }
            else
            {
                return this._searchConditions?.Any(x => x.Condition.ConditionValues.Count > 0 && x.Condition.ConditionValues.All(y => SearchRequestService.ConditionHasValue(y, (ConditionValueType)x.Condition.ConditionValueTypeId.Value))) ?? false;
            }
        }

        /// <summary>
        /// Clears the old query, rebuilds the card for the new module, then raises
        /// SearchButtonEnabled because the mode may have changed.
        /// </summary>
        private void SelectedModuleChanged(ModuleHydratedDTO module)
        {
            this.SimpleSearchQuery = "";
            this.BuildSeachCard(module);
            this.NotifyPropertyChanged("SearchButtonEnabled");
        }

        private void BuildSeachCard(ModuleHydratedDTO module)
        {
            // Loads the module's stored report. No report, or no network connection, leaves the
            // card in simple mode.
            this._searchRequest = SqlUoW.Reports.GetModuleContentReportForModuleId(module.Module.ModuleId);
            this.IsSimpleSearch = (this._searchRequest == null || !this.UoW.Admins.ConnectedToNetwork());

            if (!IsSimpleSearch)
            {
                // Builds card conditions from the report's filter.
                this.SearchConditions = new ObservableCollection<AdvancedSearchConditionListItem>(SearchRequestService.CreateAdvancedSearchConditionListItems(this._searchRequest.Filter.Conditions.ToList(), module));
                // Modules other than the location module switch to simple mode but keep these
                // conditions, which Search still reads for Status filters. Example: with
                // locationModuleId 1, module 5 gets its conditions and then IsSimpleSearch is
                // true.
                if(module.Module.ModuleId != locationModuleId)
                {
                    this.IsSimpleSearch = true;
                }
            }
        }

        /// <summary>
        /// Empties the query and the text of every condition whose name matches one of the module's
        /// attributes. GetDataForCard then keeps the current module, because one is still selected.
        /// </summary>
        private void ResetSearchCardAfterScan()
        {
            this.SimpleSearchQuery = "";
            var moduleAttributes = this.SelectedModule.Module.ModuleAttributes.ToList();
            if ((this._searchConditions is object) && (moduleAttributes is object))
            {
                foreach (var field in moduleAttributes)
                {
                    var item = _searchConditions.FirstOrDefault(x => x.ModuleAttributeName == field.Name);
                    if (item is object)
                    {
                        item.TextValue = "";
                        continue;
                    }
                }
            }
            this.GetDataForCard();
            this.NotifyPropertyChanged("SearchButtonEnabled");
        }

        /// <summary>
        /// Clears the module first, so GetDataForCard chooses the default again and rebuilds the
        /// conditions from the report; the loaded module list is kept.
        /// </summary>
        private void ResetSearchCard()
        {
            this.SimpleSearchQuery = "";
            this.SelectedModule = null;
            this.SearchConditions = null;
            this._searchRequest = null;
            if (this.CardIsVisible)
            {
                this.GetDataForCard();
            }
            this.NotifyPropertyChanged("SearchButtonEnabled");
        }

        /// <summary>
        /// Removes the same four subscriptions made in the constructor before the base cleanup
        /// runs.
        /// </summary>
        public override void CleanupPage()
        {
            MessagingCenter.Unsubscribe<object, bool>(this, "Connectivity:RefreshSearchCard");
            MessagingCenter.Unsubscribe<MasterPageVM>(this, "SearchCardVM:StartBarcodeScan");
            MessagingCenter.Unsubscribe<SearchResultsVM>(this, "SearchResultsVM:ResetSearchFields");
            MessagingCenter.Unsubscribe<MasterPageVM>(this, "SearchCardVM:CleanPageBarcodeScan");
            base.CleanupPage();
        }
    }
}
