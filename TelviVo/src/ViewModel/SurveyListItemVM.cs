/*
 * Backs one survey row in a module content's survey list, holding the survey's name, instance
 * count and master survey id, and wiring commands for tapping, refreshing, adding, editing and
 * listing instances. Tapping toggles an animated panel: if it opens with no cached instances, a
 * short page of instances loads in the background; if there are no instances, the user is offered
 * a new survey when allowed. Adding and editing both fetch survey data, build a SurveyStore, wrap
 * it in a QuestionGroupListVM and push it, titled with the module content's primary attribute
 * value. Failures are sent to App Center and logged, and user actions also show an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.ViewModel.Stores;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.Services;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataAccess.Interfaces;

namespace TelviVo.ViewModel
{
    public class SurveyListItemVM : AssessmentSurveyListItemVMBase<SurveyInstanceListItemVM>
    {
        /// <summary>
        /// Key for permission lookups, instance queries and finding the latest published survey;
        /// the concrete SurveyId given to a SurveyStore comes from the fetched survey, not from
        /// this value.
        /// </summary>
        public int MasterSurveyId { get; set; }
        
        /// <summary>
        /// Re-read from the local permission table on every access; a missing permission row yields
        /// false, so no create offer is made.
        /// </summary>
        public bool CanCreate => SqlUoW.SurveyPermissions.GetBySurveyId(MasterSurveyId)?.Create ?? false;

        public SurveyListItemVM()
        {
            // The panel starts with a duration value of 500; its height is set on each tap in
            // ExpandSurveyInstancePanel.
            AnimationPanel = new AnimatedPanelVMBase { AnimationDuration = 500 };

            AddInstanceCommand = new Command(AddSurveyInstance);
            EditInstanceCommand = new Command<SurveyInstanceListItemVM>(EditSurveyInstance);

            RefreshInstancesCommand = new Command(RefreshSurveyInstances);
            SeeMoreInstancesCommand = new Command(NavigateToSurveyInstanceListPage);

            // A tap on the row goes through ExpandSurveyInstancePanel, which decides between
            // expanding, collapsing and the no-instances dialog.
            AssessmentSurveyTappedCommand = new Command(ExpandSurveyInstancePanel);
        }

        /// <summary>
        /// Chains to the parameterless constructor so every command exists; a null surveyInfo
        /// leaves Name, InstanceCount and MasterSurveyId at their defaults.
        /// </summary>
        public SurveyListItemVM(SurveyNameWithInstanceCountDTO surveyInfo, int moduleContentId)
            : this()
        {
            ModuleContentId = moduleContentId;

            if (surveyInfo != null)
            {
                Name = surveyInfo.Name;
                InstanceCount = surveyInfo.SurveyInstanceCount;
                MasterSurveyId = surveyInfo.MasterSurveyId;
            }
        }

        /// <summary>
        /// LoadingInstances stays true for the whole run and is cleared in finally, even after an
        /// early return or an exception.
        /// </summary>
        public async void LoadSurveyInstances(bool updateInstanceCount = false)
        {
            try
            {
                LoadingInstances = true;

                await Task.Run(async () =>
                {
                    if (updateInstanceCount)
                    {
                        var instanceInfo = await UoW.SurveyInstances.GetSurveysAndSurveyInstanceCount(ModuleContentId);

                        // The null-conditional comparison is false for a null list as well as an
                        // empty one, so either case keeps the current count.
                        if (instanceInfo?.Count > 0)
                        {
                            // If no row matches this MasterSurveyId, the existing InstanceCount is
                            // kept rather than reset to zero.
                            InstanceCount = instanceInfo.FirstOrDefault(x => x.MasterSurveyId == MasterSurveyId)?.SurveyInstanceCount ?? InstanceCount;
                        }
                    }

                    // Passes 1 and 3 as the paging arguments, so only a short preview is loaded
                    // here; the full list is reached through SeeMoreInstancesCommand.
                    var surveyInstancesInfo = await UoW.SurveyInstances.GetSurveyInstancesByPage(MasterSurveyId, ModuleContentId, 1, 3);

                    // A null result leaves any previously loaded Instances in place.
                    if (surveyInstancesInfo == null)
                        return;

                    // The collection is replaced as a whole, not mutated; the modified time is
                    // converted from UTC through the platform IDateTimeLocalization service and
                    // formatted with the DateTimeConverter pattern.
                    Instances = new ObservableCollection<SurveyInstanceListItemVM>(surveyInstancesInfo
                        .Select(x =>
                        {
                            // An instance is active while Completed is null or
                            // DateTimeOffset.MinValue. A user id with no local match shows
                            // "Unknown".
                            return new SurveyInstanceListItemVM { LastModifiedByUserName = SqlUoW.Users.GetByUserGroupId(x.LastModifiedByUserId)?.Name ?? "Unknown", LastModifiedDate = Xamarin.Forms.DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(x.Modified.UtcDateTime).ToString(DateTimeConverter.DateTimeOffSetConversion()), IsActive = x.Completed == null || x.Completed == DateTimeOffset.MinValue, MasterSurveyId = MasterSurveyId, SurveyInstanceInfo = x };
                        }));
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyListItemVM method LoadSurveyInstances." }, });
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in SurveyListItemVM method LoadSurveyInstances.", Ex = ex });
            }
            finally
            {
                LoadingInstances = false;
            }
        }

        /// <summary>
        /// The loading dialog opened here is hidden in finally whether creation succeeds, is
        /// refused or throws.
        /// </summary>
        private async void AddSurveyInstance()
        {
            try
            {
                DialogService.ShowLoading("Preparing Survey", "Please Wait");

                await Task.Run(async () =>
                {
                    // Permission here comes from UoW.Surveys, while CanCreate reads SqlUoW, so the
                    // dialog check and this check consult different sources.
                    var surveyPermission = await UoW.Surveys.GetUserPermissionForSurvey(MasterSurveyId);
                    if (!surveyPermission.Create)
                    {
                        DialogService.PresentOKAlert("Create Survey", "You do not have sufficient access to start a new survey.", "Ok");
                        // Returns only from the background lambda; the finally block still hides
                        // the loading dialog.
                        return;
                    }

                    // Uses the most recent published version of the survey, and its SurveyId
                    // scopes the last completed instance lookup.
                    var surveyDto = await UoW.Surveys.GetMostRecentPublishedHydratedSurvey(MasterSurveyId);
                    var lastCompletedSurveyInstance = await UoW.SurveyInstances.GetLastCompletedSurveyInstance(surveyDto.SurveyId, ModuleContentId);

                    // The hydrate DTO carries only module content id and survey id, and 0 fills
                    // the slot where EditSurveyInstance passes an existing local instance id.
                    var surveyQuestionGroupsPage = new QuestionGroupListVM(
                        new SurveyStore(
                            new SurveyInstanceHydrateDTO
                            {
                                ModuleContentId = ModuleContentId,
                                SurveyId = surveyDto.SurveyId
                            },
                             surveyDto,
                             0,
                             lastCompletedSurveyInstance,
                             false,
                             enableEditForCreate: true), false);

                    // A missing module content row leaves the DTO null, and module id 0 is then
                    // passed to GetHydratedModule.
                    var moduleContent = SqlUoW.ModuleContents.GetByModuleContentId(ModuleContentId);
                    var moduleContentHydratedDto = (ModuleContentHydratedDTO)null;
                    if (moduleContent != null)
                        moduleContentHydratedDto = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(moduleContent.Data);
                    var displayName = ModuleContentService.GetPrimaryModuleAttributeContentValue(SqlUoW.Modules.GetHydratedModule(moduleContentHydratedDto == null ? 0 : moduleContentHydratedDto.ModuleId), moduleContentHydratedDto);

                    await NavigationService.PushAsync(surveyQuestionGroupsPage, displayName + " Question Groups", false);
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyListItemVM method AddSurveyInstance." }, });
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in SurveyListItemVM method AddSurveyInstance.", Ex = ex });
                DialogService.PresentOKAlert("Create Survey", "A problem was encountered while creating the new survey, please try again.", "Ok");
            }
            finally
            {
                DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Opens the survey version the instance was recorded against, which may differ from the
        /// latest published one.
        /// </summary>
        private async void EditSurveyInstance(SurveyInstanceListItemVM surveyInstance)
        {
            try
            {
                DialogService.ShowLoading("Preparing Survey", "Please Wait");

                await Task.Run(async () =>
                {
                    var surveyDto = await UoW.Surveys.GetHydratedSurvey(surveyInstance.SurveyInstanceInfo.SurveyId);
                    // The last completed instance is fetched only for active instances; completed
                    // ones get null.
                    var lastCompletedSurveyInstance = surveyInstance.IsActive ? await UoW.SurveyInstances.GetLastCompletedSurveyInstance(surveyDto.SurveyId, ModuleContentId) : null;
                    var surveyInstanceHydrateDto = await UoW.SurveyInstances.GetHydratedSurveyInstance(surveyInstance.SurveyInstanceInfo.SurveyInstanceId, surveyInstance.SurveyInstanceInfo.LocalSurveyInstanceId);
                    SurveyStore surveyStore;

                    try
                    {
                        var dtoToUse = surveyInstanceHydrateDto;
                        var surveyInstanceFromSQLite = SqlUoW.SurveyInstances.GetBySurveyInstanceId(surveyInstance.SurveyInstanceInfo.SurveyInstanceId);
                        // Prefers the in-memory SurveyStore.staticInstance DTO when the local row
                        // is flagged to sync and uploading, the device is online, the static store
                        // holds the same positive instance id, and it has more answers. For
                        // example, 4 loaded answers against 6 in memory selects the in-memory DTO.
                        // Any null along these chains makes a comparison false, so the loaded DTO
                        // is used.
                        if (surveyInstanceFromSQLite?.DoSync == true && surveyInstanceFromSQLite?.IsUploading == true && UoW.Admins.ConnectedToNetwork() && SurveyStore.staticInstance?.SurveyInstanceHydrateDto?.SurveyInstanceId > 0 && surveyInstanceHydrateDto?.SurveyInstanceId == SurveyStore.staticInstance?.SurveyInstanceHydrateDto?.SurveyInstanceId && surveyInstanceHydrateDto?.AnswerContents?.Count() < SurveyStore.staticInstance?.SurveyInstanceHydrateDto?.AnswerContents?.Count())
                        {
                            dtoToUse = SurveyStore.staticInstance?.SurveyInstanceHydrateDto;
                        }
                        surveyStore = new SurveyStore(dtoToUse, surveyDto, surveyInstance.SurveyInstanceInfo.LocalSurveyInstanceId, lastCompletedSurveyInstance);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while checking the static store falls back to the freshly
                        // loaded DTO; it is logged only, not sent to App Center or shown.
                        UoW.Logs.LogMessage(new LogDTO() { Message = "Exceptions for SurveyStore.staticInstance in EditSurveyInstance Method", Ex = ex });
                        surveyStore = new SurveyStore(surveyInstanceHydrateDto, surveyDto, surveyInstance.SurveyInstanceInfo.LocalSurveyInstanceId, lastCompletedSurveyInstance);
                    }

                    var surveyQuestionGroupsPage = new QuestionGroupListVM(surveyStore, false);
                    // Unlike AddSurveyInstance, this expects the module content row and its module
                    // id to be present.
                    var moduleContentHydratedDto = JsonConvert.DeserializeObject<ModuleContentHydratedDTO>(SqlUoW.ModuleContents.GetByModuleContentId(ModuleContentId).Data);
                    var displayName = ModuleContentService.GetPrimaryModuleAttributeContentValue(SqlUoW.Modules.GetHydratedModule(moduleContentHydratedDto.ModuleId), moduleContentHydratedDto);

                    await NavigationService.PushAsync(surveyQuestionGroupsPage, displayName + " Question Groups", false);
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyListItemVM method EditSurveyInstance." }, });
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in SurveyListItemVM method EditSurveyInstance.", Ex = ex });
                DialogService.PresentOKAlert("Edit Survey", "A problem was encountered while preparing the Survey, please try again.", "Ok");
            }
            finally
            {
                DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Fires LoadSurveyInstances on the thread pool without awaiting; errors are handled inside
        /// that method.
        /// </summary>
        private void RefreshSurveyInstances()
        {
            Task.Run(() =>
            {
                LoadSurveyInstances(true);
            });
        }

        private async void NavigateToSurveyInstanceListPage()
        {
            try
            {
                DialogService.ShowLoading("Loading...", "Please Wait");

                // The full instance list page is titled with the survey's Name.
                await NavigationService.PushAsync(new SurveyInstanceListVM(MasterSurveyId, ModuleContentId), Name, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyListItemVM method NavigateToSurveyInstanceListPage." }, });
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in SurveyListItemVM method NavigateToSurveyInstanceListPage.", Ex = ex });
                DialogService.PresentOKAlert("View Surveys", "A problem was encountered while preparing the survey list, please try again.", "Ok");
            }
            finally
            {
                DialogService.HideLoading();
            }
        }

        /// <summary>
        /// Offers creation only when CanCreate is true; a true result from the two-button alert
        /// starts AddSurveyInstance, otherwise nothing happens.
        /// </summary>
        private async void DisplayNoSurveyInstancesFoundDialog()
        {
            try
            {
                if (CanCreate)
                {
                    var result = await DialogService.PresentOKCancelAlert("No Surveys Found", "There are no instances of this survey. Do you want to start a new survey?", "Cancel", "+ New Survey");
                    if (result)
                        AddSurveyInstance();
                }
                else
                {
                    DialogService.PresentOKAlert("No Surveys Found", "You do not have sufficient access to start a new survey.", "Ok");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Analytics Message", "Exception in SurveyListItemVM method DisplayNoSurveyInstancesFoundDialog." }, });
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in SurveyListItemVM method DisplayNoSurveyInstancesFoundDialog.", Ex = ex });
            }
        }

        private void ExpandSurveyInstancePanel()
        {

            // The height is chosen from the expanded state before ExpandPanel runs: an expanded
            // panel gets 0 and a collapsed one gets 225.
            AnimationPanel.PanelHeight = AnimationPanel.PanelIsExpanded ? 0 : 225;
            AnimationPanel.CanExpandPanel = InstanceCount > 0;

            // A collapsed panel with zero instances shows the dialog instead of expanding; an
            // already expanded panel still reaches ExpandPanel even when the count is zero.
            if (!AnimationPanel.CanExpandPanel && !AnimationPanel.PanelIsExpanded)
            {
                DisplayNoSurveyInstancesFoundDialog();
            }
            else
            {
                // Instances load only on the first expansion, with a count refresh; later taps
                // reuse the rows until RefreshInstancesCommand reloads them.
                if (Instances == null)
                {
                    Task.Run(() =>
                    {
                        LoadSurveyInstances(true);
                    });
                }

                AnimationPanel.ExpandPanel();
            }

        }
    }
}
