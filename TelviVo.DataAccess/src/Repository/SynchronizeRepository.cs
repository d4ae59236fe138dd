/*
 * Pulls a user's company data from the server into local storage and pushes local changes back.
 * LoadDataAsync runs a fixed chain of loads on a background thread. Later steps read ids that
 * earlier steps stored through SqlUoW: module ids, bookmark and assessment content ids, and master
 * survey ids. The chain ends by marking the session's user as loaded, or, on any exception, as not
 * loaded, followed by an alert. UploadDataAsync sends bookmarks, logs, assessments, surveys,
 * feedback and recent locations under one static lock, then broadcasts a message.
 * SyncByModuleContentId fetches a single module content and its survey instances only when that
 * content is not cached yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Entities;
using Formatting = Newtonsoft.Json.Formatting;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using System.Net.Http;
using Xamarin.Forms;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Repository
{
    /// <summary>
    /// Shape for a JSON body whose ids sit in a top-level array named value; Newtonsoft matches the
    /// lower-case property name to that field.
    /// </summary>
    public class MasterSurveyIds
    {
        public List<int> value { get; set; }
    }

    public class SynchronizeRepository : Repository<UserGroup>, ISynchronizeRepository
    {
        /// <summary>
        /// Static, so every SynchronizeRepository instance in the process shares this lock and
        /// uploads run one after another.
        /// </summary>
        static readonly object IsUploading = new object();

        /// <summary>
        /// With isSync true, the chain runs even when ConnectedToNetwork reports no network; any
        /// resulting failure then lands in the catch below.
        /// </summary>
        public async Task LoadDataAsync(bool isSync = false)
        {
            try
            {
                var connectedToNetwork = UoW.Admins.ConnectedToNetwork();

                if (isSync || connectedToNetwork)
                {
                    // Awaiting the Task.Run rethrows any exception from the chain here, so one
                    // failing step skips every later step and goes to the catch. Exceptions from
                    // .Wait() arrive wrapped in an AggregateException.
                    await Task.Run(() =>
                    {
                        // UserGroup
                        UoW.UserGroups.LoadUserGroup();

                        // Assessments
                        UoW.Assessments.LoadUserAssessments();

                        // UserBookmark
                        UoW.Bookmarks.LoadUserBookmarks();

                        // GlobalSetting
                        UoW.GlobalSettings.LoadGlobalSettings();

                        // CompanyAdminInfo (in before the side menu is built, which looks once whether there is any)
                        UoW.CompanyAdminInfo.LoadCompanyAdminInfo().Wait();

                        // Modules
                        UoW.Modules.LoadUserModulePermissions();

                        // Surveys
                        UoW.Surveys.LoadUserSurveyPermission();

                        // ModulesContent
                        // collect all module ids from which a user has access
                        var moduleIds = SqlUoW.ModulePermissions.GetModuleIdForUser();

                        // Relies on the permissions that LoadUserModulePermissions stored above,
                        // so this must stay after it.
                        UoW.Modules.LoadHydratedModules(moduleIds);

                        // ModuleContent
                        // collect bookmarks related to module contents
                        var bookmarksModuleContentIds = SqlUoW.Bookmarks.GetModuleContentIds();

                        // collect assessment related to module contents
                        var assessmentsModuleContentIds = SqlUoW.AssessmentInstances.GetModuleContentIds();

                        bookmarksModuleContentIds.AddRange(assessmentsModuleContentIds);

                        UoW.ModuleContents.LoadModuleContent(bookmarksModuleContentIds.Distinct().ToList());

                        // AssessmentInstances
                        UoW.AssessmentInstances.LoadLastCompletedAndActiveAssessmentInstances();

                        // Hydrated Surveys
                        UoW.Surveys.LoadHydratedSurveys();

                        // SurveyInstances
                        var masterSurveyIds = SqlUoW.Surveys.GetMasterSurveyIds();

                        // Master survey ids come from the surveys stored by LoadHydratedSurveys,
                        // so this call must follow it.
                        UoW.SurveyInstances.SynchronizeLastCompletedAndActiveSurveyInstances(masterSurveyIds, bookmarksModuleContentIds, true, true);

                        // Reports
                        UoW.Reports.LoadSearchRequest();
                        
                        // Recent Module Contents
                        UoW.RecentModuleContents.LoadRecentModuleContent();

                        // ModuleCards
                        SqlUoW.Modules.SetModuleCardOnOffFlag();
                
                        // Only a session with a user group id has a local user record to mark, so
                        // no session or no id means nothing is recorded.
                        if (SqlUoW.Sessions.SessionExists())
                        {
                            if (SqlUoW.Sessions.UserGroupId.HasValue)
                            {
                                var user = SqlUoW.Users.GetByUserGroupId(SqlUoW.Sessions.UserGroupId.Value);
                                if (user != null)
                                {
                                    user.CompanyIsLoaded = true;
                                    // A successful run sets CompanyIsLoaded and records the time
                                    // of this sync on the user.
                                    user.LastSyncDate = DateTimeOffset.Now.ToLocalTime();
                                    SqlUoW.Users.Update(user);
                                }
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // A failed run clears CompanyIsLoaded and sets LastSyncDate to
                // DateTimeOffset.MinValue. That way a partial load never looks like a completed
                // sync.
                if (SqlUoW.Sessions.SessionExists())
                {
                    if (SqlUoW.Sessions.UserGroupId.HasValue)
                    {
                        var user = SqlUoW.Users.GetByUserGroupId(SqlUoW.Sessions.UserGroupId.Value);
                        if (user != null)
                        {
                            user.CompanyIsLoaded = false;
                            user.LastSyncDate = DateTimeOffset.MinValue;
                            SqlUoW.Users.Update(user);
                        }
                    }
                }
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SynchronizeRepository.LoadDataSync", Ex = ex });
                DependencyService.Get<IDialogService>().PresentOKAlert("Synchronize Failed", "Error: " + ex.Message + " - All data was not synchronize so please try the Sync Link Button on the sidebar menu at a later time.", "Ok");
            }
        }


        /// <summary>
        /// Contains no await, so the whole upload runs synchronously on the caller's thread and the
        /// returned task is already finished. Offline, or with no session, it returns without doing
        /// anything.
        /// </summary>
        public async Task UploadDataAsync(bool resetEditingFlags = false)
        {
            if (UoW.Admins.ConnectedToNetwork() && SqlUoW.Sessions.SessionExists())
            {
                try
                {
                    // A second caller waits here until the running upload finishes; it is not
                    // skipped.
                    lock (IsUploading) //ensure not uploading at the same time
                    {
                        if(resetEditingFlags)
                        {
                            SqlUoW.SurveyInstances.ResetEditingFlags();
                        }

                        UoW.Bookmarks.SynchronizeBookmarks();
                        UoW.Logs.UploadLogs();
                        // Blocks until the assessment upload is done, so the survey upload after
                        // it starts only once the assessments are sent. A failure surfaces as an
                        // AggregateException that is logged below.
                        Task.Run(() => UoW.AssessmentInstances.UploadAssessmentInstancesAndAssessmentSurveyInstances()).Wait();
                        UoW.SurveyInstances.UploadCompletedSurveyInstance();
                        UoW.Feedbacks.UploadFeedback();
                        UoW.RecentModuleContents.UploadRecentLocation();

                        // Reached only when every upload step above completed without throwing;
                        // any exception skips the remaining steps and this message.
                        MessagingCenter.Send<SynchronizeRepository>(this, "SynchronizeRepository:UpdateInstanceIsUploaded");
                    }
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in UploadDataAsync method", Ex = e });
                }
            }
        }

        /// <summary>
        /// Does nothing when the content is already cached or the device is offline. Otherwise it
        /// caches this one id and syncs survey instances for it alone.
        /// </summary>
        public void SyncByModuleContentId(int moduleContentId)
        {
            try
            {
                if (!SqlUoW.ModuleContents.ModuleContentIsCached(moduleContentId))
                {
                    if (UoW.Admins.ConnectedToNetwork())
                    {
                        UoW.ModuleContents.CacheModuleContent(new List<int> {moduleContentId }, false, true);

                        var masterSurveyIds = SqlUoW.Surveys.GetMasterSurveyIds();
                        UoW.SurveyInstances.SynchronizeLastCompletedAndActiveSurveyInstances(masterSurveyIds, new List<int> { moduleContentId }, true, false);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so a caller cannot tell a failed sync from
                // an already cached content.
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SynchronizeRepository method SyncByModuleContentId", Ex = e });
            }
        }

    }
}
