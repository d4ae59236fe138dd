/*
 * Lists a module's master surveys that are modified but not published, so an admin can preview
 * them. A non-admin gets an alert and the page is popped, with nothing loaded. Otherwise the
 * module named location, matched case-insensitively, is preselected, or else the first module.
 * Each selection starts an asynchronous load. IsLoading, HasSurveys and Message drive the view. A
 * selection made during a load is queued in _pendingModule and loaded once the current load ends.
 */
using Microsoft.AppCenter.Crashes;
using TelviVo.DataAccess;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviVo.ViewModel
{
    public class PreviewSurveyListVM : ViewModelBase
    {
        private ObservableCollection<ModuleHydratedDTO> _hydratedModules;
        private ModuleHydratedDTO _selectedModule;
        private ObservableCollection<PreviewSurveyListItemVM> _surveys;
        private bool _hasSurveys;
        private bool _isLoading;
        private string _message;
        /// <summary>
        /// Only the latest selection made during a load is kept. If the user picks B and then C
        /// while A loads, B is skipped and C loads after A.
        /// </summary>
        private ModuleHydratedDTO _pendingModule;


        public ObservableCollection<ModuleHydratedDTO> HydratedModules
        {
            get => _hydratedModules;
            set
            {
                _hydratedModules = value;
                NotifyPropertyChanged(nameof(HydratedModules));
            }
        }

        public ModuleHydratedDTO SelectedModule
        {
            get => _selectedModule;
            set
            {
                // ModuleSelected runs synchronously up to its first await, which happens before
                // _selectedModule is assigned.
                if (value != null && value != _selectedModule)
                {
                    ModuleSelected(value);
                }
                _selectedModule = value;
                NotifyPropertyChanged(nameof(SelectedModule));
            }
        }

        public ObservableCollection<PreviewSurveyListItemVM> Surveys
        {
            get => _surveys;
            set
            {
                _surveys = value;
                NotifyPropertyChanged(nameof(Surveys));
            }
        }

        public bool HasSurveys 
        {
            get => _hasSurveys;
            set
            {
                _hasSurveys = value;
                NotifyPropertyChanged(nameof(HasSurveys));
            }
        }
        public bool IsLoading 
        {
            get => _isLoading;
            set 
            {
                _isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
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



        public PreviewSurveyListVM()
        {
            // The early return leaves HydratedModules null.
            if (!SqlUoW.Sessions.UserIsAdmin())
            {
                NotifyUnauthorizedUser();
                return;
            }
            
            HydratedModules = ModuleService.GetAllHydratedModules();
            if (HydratedModules.Count > 0)
            {
                // ToLower makes a module named "Location" match.
                SelectedModule = HydratedModules.FirstOrDefault(x => x.Module.Name.ToLower().Equals("location"));
                if (SelectedModule is null)
                {
                    SelectedModule = HydratedModules.FirstOrDefault();
                }
            }


        }

        private async void ModuleSelected(ModuleHydratedDTO selectedModule)
        {
            // Null guard for the recursive call made from the finally block.
            if (selectedModule is null) { return; }
            // A selection made while a load runs is loaded once that load ends.
            if (IsLoading) { _pendingModule = selectedModule; return; }
            try
            {

                // The empty-list state is cleared and the loading state is shown before the query
                // starts.
                HasSurveys = false;
                IsLoading = true;
                Message = "Loading Surveys";

                List<MobileSurveyDisplayDTO> masterSurveys;
                masterSurveys = await UoW.Surveys.GetModifiedAndNotPublishedMasterSurveys(selectedModule.Module.ModuleId);

                Surveys = new ObservableCollection<PreviewSurveyListItemVM>(masterSurveys.Select(x => new PreviewSurveyListItemVM() { MasterSurveyId = x.SurveyId, SurveyName = x.Name }));
                // Returning from inside try still runs the finally block.
                return;
            }
            catch (Exception ex)
            {
                // The failure is reported three ways: to crash analytics, to the local log, and to
                // the user in an alert.
                var crashAnalyticsMessage = new Dictionary<string, string>() { { "Analytics Message", "Exception in PreviewSurveyListVM:ModuleSelected." } };
                Crashes.TrackError(ex, crashAnalyticsMessage);
                UoW.Logs.LogMessage(new DataModel.TransferObjects.LogDTO() { Message = "Exception in PreviewSurveyListVM:ModuleSelected.", Ex = ex });
                NotificationService.DialogService.PresentOKAlert("Error Loading Surveys", "An error occurred while loading surveys for previewing, please try again.", "Ok");
            }
            finally
            {
                // Runs after success and after an error alike, so the
                // loading state is always cleared. The empty message shows whenever the list is
                // null or empty.
                HasSurveys = Surveys != null && Surveys.Count > 0;
                Message = HasSurveys ? "" : "No Surveys Found for Previewing";
                IsLoading = false;
                // IsLoading has already been reset, so the queued call passes the loading check
                // and starts its own load. That call is not awaited.
                if (_pendingModule != null)
                {
                    var next = _pendingModule;
                    _pendingModule = null;
                    ModuleSelected(next);
                }
            }
        }

        private async void NotifyUnauthorizedUser()
        {
            // The alert is not awaited, so the page pop starts right away.
            NotificationService.DialogService.PresentOKAlert("Unauthorized Access", "You do not have sufficient permissions to access this page.", "Ok");
            await NavigationService.PopAsync();
        }
    }
}
