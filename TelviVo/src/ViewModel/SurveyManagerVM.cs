/*
 * Drives the survey manager page. It loads all hydrated modules, selects a starting module, and
 * fills a list of SurveyManagerListItem groups for whichever module is selected. Loading runs the
 * local query on a worker thread, while LoadingContent, ShowSurveyManagerListItems and Message
 * tell the page what to show. Two messaging-center subscriptions keep the list current without a
 * reload: a deleted instance row is removed from its group, and an updated instance row refreshes
 * itself. CleanupPage removes both subscriptions.
 */
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class SurveyManagerVM : ViewModelBase
    {
        private ModuleHydratedDTO _selectedModule;
        public ModuleHydratedDTO SelectedModule
        {
            get
            {
                return _selectedModule;
            }

            set
            {
                // The reload uses the new value before the field is assigned. It is async void, so
                // it runs until its first await, returns, and finishes later. Assigning the same
                // module again does not reload.
                if (_selectedModule != value)
                    UpdateSurveyManagerListItems(value);
                _selectedModule = value;
                NotifyPropertyChanged(nameof(SelectedModule));
            }
        }

        private ObservableCollection<ModuleHydratedDTO> _hydratedModules;
        public ObservableCollection<ModuleHydratedDTO> HydratedModules
        {
            get
            {
                return _hydratedModules;
            }

            set
            {
                _hydratedModules = value;
                NotifyPropertyChanged(nameof(HydratedModules));
            }
        }

        public bool HasModules { get; set; }

        private ObservableCollection<SurveyManagerListItem> _surveyManagerListItems;
        public ObservableCollection<SurveyManagerListItem> SurveyManagerListItems
        {
            get
            {
                return _surveyManagerListItems;
            }

            set
            {
                _surveyManagerListItems = value;
                NotifyPropertyChanged(nameof(SurveyManagerListItems));
            }
        }

        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                NotifyPropertyChanged(nameof(Message));
            }
        }

        private bool _loadingContent;
        public bool LoadingContent
        {
            get
            {
                return _loadingContent;
            }
            set
            {
                _loadingContent = value;
                NotifyPropertyChanged(nameof(LoadingContent));
            }
        }

        private bool _showSurveyManagerListItems;
        public bool ShowSurveyManagerListItems
        {
            get
            {
                return _showSurveyManagerListItems;
            }
            set
            {
                _showSurveyManagerListItems = value;
                NotifyPropertyChanged(nameof(ShowSurveyManagerListItems));
            }
        }

        public SurveyManagerVM()
        {
            HydratedModules = ModuleService.GetAllHydratedModules();
            // A null or empty module collection gives false; then no module is selected and the
            // list stays null.
            HasModules = HydratedModules?.Count > 0;
            if (HasModules)
            {
                SQLiteAccess.Tables.GlobalSetting gs = SqlUoW.GlobalSettings.GetGlobalSettingByName(("Location ModuleId"));
                // A missing setting falls back to "1". Example: if the setting holds "3" and no
                // module has ModuleId 3, the first module is selected instead.
                int moduleId = int.Parse(gs?.Value ?? "1");
                SelectedModule = HydratedModules.FirstOrDefault(m => m.Module?.ModuleId == moduleId) ?? HydratedModules.First(); //get location module if it exists
            }

            SubscribeToMessages();
        }

        private void SubscribeToMessages()
        {
            // Delete messages come from the instance rows. Update messages come from
            // QuestionGroupListVM, with the local instance id as payload.
            MessagingCenter.Subscribe<SurveyManagerSurveyInstanceListItemVM>(this, "SurveyManagerSurveyInstanceListItemVM:UpdateListAfterInstanceDeleted", OnSurveyInstanceDeleted);
            MessagingCenter.Subscribe<QuestionGroupListVM, int>(this, "QuestionGroupListVM:UpdateSurveyManagerListItem", OnSurveyInstanceUpdated);
        }

        public override void CleanupPage()
        {
            base.CleanupPage();
            MessagingCenter.Unsubscribe<SurveyManagerSurveyInstanceListItemVM>(this, "SurveyManagerSurveyInstanceListItemVM:UpdateListAfterInstanceDeleted");
            MessagingCenter.Unsubscribe<QuestionGroupListVM, int>(this, "QuestionGroupListVM:UpdateSurveyManagerListItem");
        }

        private async void UpdateSurveyManagerListItems(ModuleHydratedDTO module)
        {
            try
            {
                LoadingContent = true;
                // The list is hidden while loading. In finally it is shown again only if the new
                // list has items.
                ShowSurveyManagerListItems = false;
                SurveyManagerListItems = await GetSurveyManagerListItems(module);
                Message = SurveyManagerListItems?.Count > 0 ? "" : "No Surveys Found for Selected Module.";
            }
            catch (Exception ex)
            {
                //Track with AppCenter and display message to user
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("Analytics Message", "Exception in SurveyManagerVM method GetSurveyManagerListItems.");
                Crashes.TrackError(ex, dict);
                UoW.Logs.LogMessage(new TelviVo.DataModel.TransferObjects.LogDTO() { Message = "Exception in SurveyManagerVM method GetSurveyManagerListItems.", Ex = ex });
                // Clears whatever list was shown before, so an earlier module's items are not left
                // beside the error message.
                SurveyManagerListItems?.Clear();
                Message = "A problem was encountered while loading Survey Manager data, please try again.";
            }
            finally
            {
                // Keeps the loading state visible for another half second after loading ends, on
                // failure too.
                await Task.Delay(500);
                LoadingContent = false;
                ShowSurveyManagerListItems = SurveyManagerListItems?.Count > 0;
            }
        }

        private async Task<ObservableCollection<SurveyManagerListItem>> GetSurveyManagerListItems(ModuleHydratedDTO module)
        {
            ObservableCollection<SurveyManagerListItem> results = new ObservableCollection<SurveyManagerListItem>();
            await Task.Run(() =>
            {
                List<SurveyManagerDTO> surveys = SqlUoW.SurveyInstances.GetSurveyManagerData(module.Module.ModuleId);
                // Each SurveyManagerDTO becomes one group item that also receives the module.
                // Exceptions here propagate through the await to the caller's catch.
                results = new ObservableCollection<SurveyManagerListItem>(surveys.Select(x => { return new SurveyManagerListItem(x, module); }));
            });
            return results;
        }

        private void OnSurveyInstanceDeleted(SurveyManagerSurveyInstanceListItemVM instanceListItem)
        {
            if (instanceListItem != null)
            {
                // Groups are matched by ModuleContentId, which each instance row gets in its
                // constructor. The row is then removed from that group by reference.
                SurveyManagerListItem matchingListItem = SurveyManagerListItems.FirstOrDefault(x => x.ModuleContent.ModuleContentId == instanceListItem.ModuleContentId);
                if (matchingListItem != null)
                {
                    matchingListItem.SurveyInstances.Remove(instanceListItem);
                    // An emptied group is removed from the page after ExpandPanel is called on it;
                    // when the last group goes, the list is hidden and the empty message shown.
                    // Otherwise the group's panel height is recomputed.
                    if (matchingListItem.SurveyInstances.Count == 0)
                    {
                        matchingListItem.ExpandPanel();
                        SurveyManagerListItems.Remove(matchingListItem);
                        if (SurveyManagerListItems.Count == 0)
                        {
                            ShowSurveyManagerListItems = false;
                            Message = "No Surveys Found for Selected Module.";
                        }
                    }
                    else
                    {
                        matchingListItem.ChangePanelHeight();
                    }
                }
            }
        }

        private void OnSurveyInstanceUpdated(object sender, int localSurveyInstanceId)
        {
            // Searches every group's rows for the local instance id from the message. The first
            // match re-reads its data; no match does nothing.
            SurveyManagerSurveyInstanceListItemVM matchingSurveyInstanceListItem =
                SurveyManagerListItems.SelectMany(x => x.SurveyInstances.Where(y => y.SurveyInstanceInfoDto.LocalSurveyInstanceId == localSurveyInstanceId)).FirstOrDefault();

            if (matchingSurveyInstanceListItem != null)
            {
                matchingSurveyInstanceListItem.UpdateSurveyInstanceInfo();
            }
        }
    }
}
