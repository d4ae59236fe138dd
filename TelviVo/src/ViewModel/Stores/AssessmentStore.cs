/*
 * Builds and holds the state of one assessment instance. It flattens two nested hierarchies,
 * module content and module-module-assessments, into lists, then joins them with the surveys the
 * user has permission for to make list-item view models. It listens on MessagingCenter for survey
 * saves, survey store dictionaries and completion. When a survey instance is saved, it creates the
 * server and local assessment instance records as needed, links the survey instance to them and
 * sends it to the server, one save at a time. The last constructed store stays in a static field
 * until Cleanup clears it and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using TelviVo.DataModel.MobileEntities;
using TelviVo.Model;
using Xamarin.Forms;
using TelviVo.SQLiteAccess.Tables;
using Microsoft.AppCenter.Crashes;

namespace TelviVo.ViewModel.Stores
{
    public class AssessmentStore
    {
        /// <summary>
        /// Used here to create assessment instances, upload images, save survey instances to the
        /// server, fetch permissions and log.
        /// </summary>
        protected DataAccess.UoW.UoW _UoW = null;
        /// <summary>
        /// Reads and writes the local SQLite assessment instance and survey instance rows.
        /// </summary>
        protected SQLiteAccess.UoW.UoW _sqlUoW = null;
        /// <summary>
        /// Flattened module content from every level of the hierarchy. It stays null if the root
        /// hierarchy has no items.
        /// </summary>
        private List<ModuleModuleAssessmentHierarchyMobileDTO> _assessmentModuleContent = null;
        /// <summary>
        /// Flattened module-module-assessments of every generation, in the order the recursion adds
        /// them.
        /// </summary>
        private List<ModuleModuleAssessmentMobileDTO> _moduleModuleAssessments = new List<ModuleModuleAssessmentMobileDTO>();
        /// <summary>
        /// Fetched once in BuildAssessmentLayout and used to filter the surveys shown.
        /// </summary>
        private List<SurveyPermissionDTO> _surveyPermissions = null;

        /// <summary>
        /// Reassigned on every recursive call, so each call copies it into a local right away.
        /// </summary>
        private bool _isRoot = true;
        /// <summary>
        /// One slot, so overlapping survey-saved messages run SaveAssessmentInstance one after
        /// another and see the ids the earlier save set.
        /// </summary>
        private readonly SemaphoreSlim _saveLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Set at the end of the constructor, so the newest store wins; Cleanup clears it only if
        /// it still points to this store.
        /// </summary>
        public static AssessmentStore instance;

        public int AssessmentInstanceId { get; set; }
        public int LocalAssessmentInstanceId { get; set; }
        public AssessmentInstanceContentDTO AssessmentInstanceContentDto { get; set; }
        public List<AssessmentInstanceModuleContentListItemVM> AssessmentSurveys { get; set; }
        public ObservableCollection<RootQuestionGroupItem> MasterQuestionGroupList { get; set; }
        private SurveyInstanceHydrateDTO LastCompletedInstance { get; set; }
        private SurveyInstanceHydrateDTO SurveyInstanceHydrateDto { get; set; }

        /// <summary>
        /// Filled by AddToDictionary; for a key already present, the first store is kept.
        /// </summary>
        public Dictionary<StoreKey, SurveyStore> SurveyStores { get; set; }

        public AssessmentStore(AssessmentInstanceContentDTO assessmentInstanceContentDto, int localAssessmentInstanceId = 0)
        {
            _UoW = new DataAccess.UoW.UoW();
            _sqlUoW = new SQLiteAccess.UoW.UoW();
            SurveyStores = new Dictionary<StoreKey, SurveyStore>();
            SubscribeToMessages();

            AssessmentInstanceContentDto = assessmentInstanceContentDto;

            AssessmentInstanceId = AssessmentInstanceContentDto?.AssessmentInstanceId ?? 0;

            LocalAssessmentInstanceId = localAssessmentInstanceId;
            
            // Both lists must be built before BuildAssessmentLayout, which reads them.
            BuildAssessmentModuleContentList(AssessmentInstanceContentDto.ModuleContentChildren);
            BuildModuleModuleAssessmentsList(AssessmentInstanceContentDto.Assessment.Assessment.ModuleModuleAssessments);

            // Blocks until the permission fetch in BuildAssessmentLayout finishes.
            AssessmentSurveys = BuildAssessmentLayout();

            instance = this;
        }

        private void SubscribeToMessages()
        {
            // Carries the local survey instance id. The returned task is not awaited, so failures
            // are handled by the catch inside SaveAssessmentInstance.
            Xamarin.Forms.MessagingCenter.Subscribe<SurveyStore, int>(this, "SurveyStore:CreateAssessmentInstanceAfterSurveyInstanceSaved", (sender, arg) =>
            {
                SaveAssessmentInstance(arg);
            });

            // Merges the survey stores sent by a list item into SurveyStores.
            Xamarin.Forms.MessagingCenter.Subscribe<AssessmentInstanceModuleContentListItemVM, Dictionary<StoreKey, SurveyStore>>(this, "AssessmentInstanceModuleContentListItemVM:SaveStoreDictionary", (sender, ss) =>
            {
                AddToDictionary(ss);
            });

            // Only the in-memory DTO changes here; nothing is written to storage.
            Xamarin.Forms.MessagingCenter.Subscribe<AssessmentInstanceLandingPageVM>(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentInstance", (sender) =>
            {
                // update the AssessmentInstanceContent with the completed time
                AssessmentInstanceContentDto.Completed = DateTimeOffset.Now;
            });
        }

        /// <summary>
        /// Type arguments and message names must match those in SubscribeToMessages, or that
        /// subscription stays in place.
        /// </summary>
        private void UnsubscribeFromMessages()
        {
            Xamarin.Forms.MessagingCenter.Unsubscribe<SurveyStore, int>(this, "SurveyStore:CreateAssessmentInstanceAfterSurveyInstanceSaved");
            Xamarin.Forms.MessagingCenter.Unsubscribe<AssessmentInstanceModuleContentListItemVM, Dictionary<StoreKey, SurveyStore>>(this, "AssessmentInstanceModuleContentListItemVM:SaveStoreDictionary");
            Xamarin.Forms.MessagingCenter.Unsubscribe<AssessmentInstanceLandingPageVM>(this, "AssessmentInstanceLandingPageVM:UpdateAssessmentInstance");
        }

        public void Cleanup()
        {
            UnsubscribeFromMessages();
            // The static instance is the assessment open on screen: once it closes, a survey taken
            // on its own is not saved into it.
            if (instance == this)
            {
                instance = null;
            }
            // Each list item cleans up its own page.
            foreach (var item in AssessmentSurveys)
            {
                item.CleanupPage();
            }
        }

        /// <summary>
        /// Makes sure server and local assessment instances exist, then links the given local
        /// survey instance to them and sends it to the server. Errors are logged, not rethrown.
        /// </summary>
        public async Task SaveAssessmentInstance(int localSurveyInstanceId)
        {
            await _saveLock.WaitAsync();
            try
            {
                // Example: AssessmentInstanceId 0, AssessmentId 5, ModuleContentId 12 makes the
                // create call. An existing server id, or a zero AssessmentId or ModuleContentId,
                // skips it.
                if (AssessmentInstanceContentDto?.AssessmentInstanceId == 0 && AssessmentInstanceContentDto.AssessmentId > 0 && AssessmentInstanceContentDto.ModuleContentId > 0)
                {
                    var assessmentInstanceResult = await _UoW.AssessmentInstances.CreateNewAssessmentInstance(AssessmentInstanceContentDto.AssessmentId, AssessmentInstanceContentDto.ModuleContentId, LocalAssessmentInstanceId);

                    // A null result leaves AssessmentInstanceId at 0, so the local record below is
                    // created as new.
                    if (assessmentInstanceResult != null)
                    {
                        AssessmentInstanceContentDto = assessmentInstanceResult;
                        AssessmentInstanceId = AssessmentInstanceContentDto.AssessmentInstanceId;
                    }
                }

                // The local record is created once per store, unless the fetch of the server's
                // instance already keeps it. isNewAi is true when the server call above was skipped
                // or returned null.
                if (LocalAssessmentInstanceId == 0)
                {
                    var isNewAi = AssessmentInstanceId == 0;
                    // Example: with server id 40 and a local row whose Id is 7, the id becomes 7.
                    // With no such row, CreateAssessmentInstance is called with isNewAi false.
                    LocalAssessmentInstanceId = (isNewAi ? null : _sqlUoW.AssessmentInstances.GetByAssessmentInstanceId(AssessmentInstanceId))?.Id
                        ?? _sqlUoW.AssessmentInstances.CreateAssessmentInstance(AssessmentInstanceContentDto, isNewAi);
                }
                // Every list item gets the current ids, so the surveys it opens later are tied to
                // this assessment instance.
                foreach (var item in AssessmentSurveys)
                {
                    item.AssessmentInstanceId = AssessmentInstanceId;
                    item.LocalAssessmentInstanceId = LocalAssessmentInstanceId;
                }
                // sync the assessmentInstance info to the SurveyInstance record
                var surveyInstanceByLocalId = _sqlUoW.SurveyInstances.GetById<SurveyInstance>(localSurveyInstanceId);

                // An unknown local id skips linking, image upload and the server save.
                if (surveyInstanceByLocalId != null)
                {
                    surveyInstanceByLocalId.AssessmentInstanceId = AssessmentInstanceId;
                    surveyInstanceByLocalId.LocalAssessmentInstanceId = LocalAssessmentInstanceId;
                    _sqlUoW.SurveyInstances.Update(surveyInstanceByLocalId);

                    // Images are uploaded only when some answer content has at least one document.
                    // The upload call is not awaited before the survey save.
                    if (JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstanceByLocalId.Data).AnswerContents.Any(x => x.AnswerContentDocuments.Count > 0))
                    {
                        _UoW.Images.UploadImagesForSurveyInstance(surveyInstanceByLocalId.Id, surveyInstanceByLocalId);
                    }

                    await _UoW.SurveyInstances.SaveSurveyInstanceToServer(surveyInstanceByLocalId.Id, surveyInstanceByLocalId);                   
                }
            }
            catch (Exception ex)
            {
                // The message names CreateNewAssessmentInstance whichever step failed.
                var properties = new Dictionary<string, string> { { "Analytics Message", "Exception in AssessmentStore method CreateNewAssessmentInstance." } };

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, properties);
                _UoW.Logs.LogMessage(new LogDTO { Message = "Exception in AssessmentStore method CreateNewAssessmentInstance.", Ex = ex });
            }
            finally
            {
                // Released in finally, so a failed save does not block later saves.
                _saveLock.Release();
            }
        }

        /// <summary>
        /// Makes one view model per module content item, grouped by module-module-assessment
        /// generation and then sorted by primary attribute value.
        /// </summary>
        private List<AssessmentInstanceModuleContentListItemVM> BuildAssessmentLayout()
        {
            var viewModelList = new List<AssessmentInstanceModuleContentListItemVM>();
            // Permissions are looked up by master survey id when there is one, else by survey id;
            // .Result blocks the caller.
            _surveyPermissions = _UoW.Surveys.GetUserPermissionsForSurveys(AssessmentInstanceContentDto.Assessment.Surveys.Select(x => x.MasterSurveyId ?? x.SurveyId).ToList()).Result;

            // Generation order only breaks ties: the final OrderBy is a stable sort, so items with
            // equal primary values keep this order.
            foreach (var mma in _moduleModuleAssessments.OrderBy(x => x.Generation))
            {
                // A survey is kept when this module-module-assessment links to it and the user has
                // permission for it. GroupBy keeps only the first of any duplicate SurveyId.
                var surveyList = AssessmentInstanceContentDto.Assessment.Surveys
                                                        .Where(s => mma.ModuleModuleAssessmentSurveys.Any(m => m.SurveyId == s.SurveyId)
                                                            && _surveyPermissions.Any(p => p.SurveyId == (s.MasterSurveyId ?? s.SurveyId)))
                                                        .GroupBy(x => x.SurveyId)
                                                        .Select(x => x.First())
                                                        .ToList();

                // Each module content item under this module-module-assessment gets the survey
                // instances whose ModuleContentId matches its own.
                viewModelList.AddRange(_assessmentModuleContent
                                        .Where(mc => mc.ModuleModuleAssessmentId == mma.ModuleModuleAssessmentId)
                                        .Select(mc => new AssessmentInstanceModuleContentListItemVM(mc, AssessmentInstanceContentDto.SurveyInstances.Where(si => si.ModuleContentId == mc.ModuleContentId).ToList(), surveyList, AssessmentInstanceId, LocalAssessmentInstanceId)));
            }

            return viewModelList.OrderBy(x => x.PrimaryModuleAttributeContentValue).ToList();
        }

        /// <summary>
        /// Recurses depth-first, switching between the two DTO types: children of a regular node
        /// are Alt nodes, and children of an Alt node are regular nodes. A null parentName marks
        /// the root call.
        /// </summary>
        private void BuildAssessmentModuleContentList(IList<ModuleModuleAssessmentHierarchyDTO> moduleModuleAssessmentHierarchy = null, IList<ModuleModuleAssessmentHierarchyAltDTO> moduleModuleAssessmentHierarchyAlt = null, string parentName = null)
        {
            _isRoot = parentName == null;
            var isRoot = _isRoot;

            // A null or empty list on both parameters ends that branch of the recursion.
            if (moduleModuleAssessmentHierarchy != null && moduleModuleAssessmentHierarchy.Count > 0)
            {
                if (_assessmentModuleContent == null)
                {
                    _assessmentModuleContent = new List<ModuleModuleAssessmentHierarchyMobileDTO>();
                }

                _assessmentModuleContent.AddRange(moduleModuleAssessmentHierarchy.Select(x => new ModuleModuleAssessmentHierarchyMobileDTO(x, parentName)));

                foreach (var mmah in moduleModuleAssessmentHierarchy)
                {
                    // The parent name passed down is the DisplayName of the item just added for
                    // this node, matched on both ModuleContentId and ModuleId. The root flag is
                    // held in a local, so the recursive calls that reassign _isRoot do not
                    // change it for later siblings.
                    BuildAssessmentModuleContentList(null, mmah.ModuleContentChildren, isRoot ? null : _assessmentModuleContent.FirstOrDefault(x => x.ModuleContentId == mmah.ModuleContentId && x.ModuleId == mmah.ModuleId).DisplayName);
                }
            }
            else if (moduleModuleAssessmentHierarchyAlt != null && moduleModuleAssessmentHierarchyAlt.Count > 0)
            {
                if (_assessmentModuleContent == null)
                {
                    _assessmentModuleContent = new List<ModuleModuleAssessmentHierarchyMobileDTO>();
                }

                _assessmentModuleContent.AddRange(moduleModuleAssessmentHierarchyAlt.Select(x => new ModuleModuleAssessmentHierarchyMobileDTO(x, parentName)));

                foreach (var mmah in moduleModuleAssessmentHierarchyAlt)
                {
                    // Alt children always get a parent name, so deeper regular levels are never
                    // treated as root.
                    BuildAssessmentModuleContentList(mmah.ModuleContentChildren, null, _assessmentModuleContent.FirstOrDefault(x => x.ModuleContentId == mmah.ModuleContentId && x.ModuleId == mmah.ModuleId).DisplayName);
                }
            }
        }

        /// <summary>
        /// Recurses one generation at a time: each call adds a whole level, then passes all its
        /// children, gathered with SelectMany, to the next call. The DTO type switches at each
        /// level, as in the content list.
        /// </summary>
        private void BuildModuleModuleAssessmentsList(IList<ModuleModuleAssessmentDTO> moduleModuleAssessments = null, IList<ModuleModuleAssessmentAltDTO> moduleModuleAssessmentAlt = null)
        {
            if (moduleModuleAssessments != null && moduleModuleAssessments.Count > 0)
            {
                if (_moduleModuleAssessments == null)
                {
                    _moduleModuleAssessments = new List<ModuleModuleAssessmentMobileDTO>();
                }

                _moduleModuleAssessments.AddRange(moduleModuleAssessments.Select(x => new ModuleModuleAssessmentMobileDTO(x)));

                BuildModuleModuleAssessmentsList(null, moduleModuleAssessments.SelectMany(m => m.ModuleModuleAssessmentChildren).ToList());
            }
            else if (moduleModuleAssessmentAlt != null && moduleModuleAssessmentAlt.Count > 0)
            {
                if (_moduleModuleAssessments == null)
                {
                    _moduleModuleAssessments = new List<ModuleModuleAssessmentMobileDTO>();
                }

                _moduleModuleAssessments.AddRange(moduleModuleAssessmentAlt.Select(x => new ModuleModuleAssessmentMobileDTO(x)));

                BuildModuleModuleAssessmentsList(moduleModuleAssessmentAlt.SelectMany(x => x.ModuleModuleAssessmentChildren).ToList(), null);
            }
        }

        private void AddToDictionary(Dictionary<StoreKey, SurveyStore> surveyStores)
        {
            // An empty dictionary leaves SurveyStores unchanged.
            if (surveyStores.Count == 0)
            {
                return;
            }

            foreach (var sStore in surveyStores)
            {
                // Existing keys are left as they are, so a second store for the same key is
                // ignored.
                if (!SurveyStores.ContainsKey(sStore.Key))
                {
                    SurveyStores.Add(sStore.Key, sStore.Value);
                }
            }
        }
    }
}
