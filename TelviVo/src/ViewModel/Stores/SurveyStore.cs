/*
 * Keeps one survey being filled in on the device in step across its question view models, the
 * local SQLite copy and the server. The constructor builds a tree of root groups and question view
 * models from the survey definition, giving each question its stored answer or a new one. It then
 * loads the active rules and actions and, for an existing instance, replays rating-driven
 * sub-questions and rules so that visibility matches the saved answers. Each answer edit goes
 * through SaveAnswerContentForQuestion, which reloads the instance JSON from SQLite, changes it
 * and writes it back. ProcessRules and ProcessAdditionalQuestions then show, hide, require or
 * clear dependent questions, and this can recurse through further saves. In preview mode, changes
 * are kept in memory and nothing is persisted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SignaturePad.Forms;
using TelviVo.CustomControls;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel.Interfaces;
using Xamarin.Forms;
using ImageSource = Xamarin.Forms.ImageSource;
using UoW = TelviVo.DataAccess.UoW.UoW;

namespace TelviVo.ViewModel.Stores
{
    /// <summary>
    /// Per-survey store shared by the survey pages; the constructor does all of the building, and
    /// the public methods read or change the hydrated instance and the question view models it
    /// creates.
    /// </summary>
    public class SurveyStore
    {
        /// <summary>
        /// Points to the most recently constructed store; it is assigned only as the constructor's
        /// last step, so it never refers to a half-built instance.
        /// </summary>
        public static SurveyStore staticInstance;
        /// <summary>
        /// Static, so one value is shared by every store; the constructor sets it from its argument
        /// while initializing and resets it to false afterwards, and ClearAndResetQuestion reads
        /// it.
        /// </summary>
        public static bool IsEditSurvey;
        /// <summary>
        /// Repository set used for images, logs, survey loading and server calls; _sqlUoW below
        /// reads and flags rows in the local SQLite tables directly.
        /// </summary>
        protected UoW _UoW;
        protected TelviVo.SQLiteAccess.UoW.UoW _sqlUoW;
        /// <summary>
        /// Backing field for the lazily loaded SurveyPermission property.
        /// </summary>
        private SurveyPermission _surveyPermission;

        /// <summary>
        /// Optional arguments: lastCompletedInstance supplies previous answers, isPreview disables
        /// every write, enableEditForCreate grants update and modify-completed rights, a positive
        /// assessmentInstanceId is stamped onto the hydrated instance, and _isEditSurvey only
        /// affects the answer saves made during construction.
        /// </summary>
        public SurveyStore(SurveyInstanceHydrateDTO surveyInstanceHydrateDto, SurveyDTO surveyDto, int localSurveyInstanceId, SurveyInstanceHydrateDTO lastCompletedInstance = null, bool isPreview = false, bool enableEditForCreate = false, int assessmentInstanceId = 0, int localAssessmentInstanceId = 0, bool _isEditSurvey = false)
        {
            _UoW = new UoW();
            _sqlUoW = new TelviVo.SQLiteAccess.UoW.UoW();
            IsPreview = isPreview;
            // The static flag is set before the view models are built so that answer saves
            // triggered by rule replay see it; it is reset near the end of the constructor.
            IsEditSurvey = _isEditSurvey;
            SurveyInstanceHydrateDto = surveyInstanceHydrateDto;
            LastCompletedInstance = lastCompletedInstance;
            EnableEditForCreate = enableEditForCreate;
            SurveyDto = surveyDto;
            LocalSurveyInstanceId = localSurveyInstanceId;
            LocalAssessmentInstanceId = localAssessmentInstanceId;
            // Zero or a negative id leaves the assessment link already present in the hydrated DTO
            // unchanged.
            if (assessmentInstanceId > 0)
            {
                SurveyInstanceHydrateDto.AssessmentInstanceId = assessmentInstanceId;
            }
            // A server instance opened without a local id is matched to its SQLite row; if no row
            // exists the id stays 0 and a row is created on the first save.
            if (LocalSurveyInstanceId == 0 && SurveyInstanceHydrateDto.SurveyInstanceId > 0)
            {
                LocalSurveyInstanceId = _sqlUoW.SurveyInstances.GetBySurveyInstanceId(SurveyInstanceHydrateDto.SurveyInstanceId)?.Id ?? 0;
            }
            // Must run before BuildRulesAndActions and InitializeExistingSurveyInstance: building
            // the groups also fills QuestionRatingAnswerValues, and rule replay looks up the view
            // models created here.
            MasterQuestionGroupList = new ObservableCollection<RootQuestionGroupItem>(BuildQuestionGroups());
            BuildRulesAndActions(surveyDto);
            // A brand-new instance has both ids at 0 and skips the replay, so its questions keep
            // the visibility they were built with.
            if (localSurveyInstanceId > 0 || surveyInstanceHydrateDto.SurveyInstanceId > 0)
            {
                InitializeExistingSurveyInstance();
            }
            // Later saves outside construction run with the flag false unless a caller passes
            // isEditSurvey explicitly.
            IsEditSurvey = false;
            // Runs after the replay so that group badges reflect the visibility and required flags
            // set by rules.
            SetGroupCompletionFlag();
            staticInstance = this;
        }

        public SurveyDTO SurveyDto { get; set; }

        public SurveyInstanceHydrateDTO SurveyInstanceHydrateDto { get; set; }

        public SurveyInstanceHydrateDTO LastCompletedInstance { get; set; }

        public int LocalSurveyInstanceId { get; set; }

        public int LocalAssessmentInstanceId { get; set; }

        public ObservableCollection<RootQuestionGroupItem> MasterQuestionGroupList { get; set; }

        public List<RuleDTO> SurveyRules { get; set; }

        public List<ActionDTO> SurveyActions { get; set; }

        public List<FilterDTO> QuestionFilters { get; set; }

        public List<QuestionRatingAnswerValueDTO> QuestionRatingAnswerValues { get; set; }

        /// <summary>
        /// Loaded on first read from SQLite, keyed by the master survey id when there is one,
        /// otherwise by the survey id; a null lookup result is not cached, so the query repeats on
        /// every read until a value is found or set.
        /// </summary>
        public SurveyPermission SurveyPermission
        {
            get => _surveyPermission ?? (_surveyPermission =
                _sqlUoW.SurveyPermissions.GetBySurveyId(SurveyDto.MasterSurveyId ?? SurveyDto.SurveyId));
            set => _surveyPermission = value;
        }

        private bool EnableEditForCreate { get; }

        /// <summary>
        /// When no permission row exists, every flag below evaluates to false, except that
        /// EnableEditForCreate still grants update here and modify-completed below.
        /// </summary>
        public bool CanUpdate => (SurveyPermission?.Update ?? false) || EnableEditForCreate;

        public bool CanDelete => SurveyPermission?.Delete ?? false;

        public bool CanComplete => SurveyPermission?.Complete ?? false;

        public bool ModifyCompleted => (SurveyPermission?.ModifyCompleted ?? false) || EnableEditForCreate;

        public bool EditingEnabled { get; set; }

        public bool ScoringEnabled => SurveyDto.EnableScoring;

        public bool ShowScoringSurvey => SurveyPermission?.ShowScoringSurvey ?? false;

        public bool ShowScoringQuestionGroup => SurveyPermission?.ShowScoringQuestionGroup ?? false;

        public bool ShowScoringQuestion => SurveyPermission?.ShowScoringQuestion ?? false;

        /// <summary>
        /// Any non-zero PopulatePreviousAnswers value turns previous answers on.
        /// </summary>
        public bool ShowPreviousAnswers
        {
            get => SurveyDto.PopulatePreviousAnswers != 0;
        }

        public bool EnabledConditionCalculation => SurveyDto.EnableConditionCalculation;

        /// <summary>
        /// True only when condition calculation and scoring are both enabled and at least one of
        /// the survey's permission entries allows showing it.
        /// </summary>
        public bool ShowConditionCalculation
        {
            get => SurveyDto.EnableConditionCalculation && SurveyDto.EnableScoring &&
                   SurveyDto.SurveyPermissions.Any(x => x.ShowConditionCalculation);
        }

        public bool IsPreview { get; set; }

        /// <summary>
        /// Searches only the second level of the survey definition (root group children and their
        /// questions), so questions in deeper groups or sub-surveys are not found and null is
        /// returned.
        /// </summary>
        public QuestionDTO GetQuestionById(int id)
        {
            return SurveyDto.QuestionGroups.SelectMany(qg => qg.QuestionGroupChildren).SelectMany(qgc => qgc.Questions)
                .FirstOrDefault(q => q.QuestionId == id);
        }

        /// <summary>
        /// A stored answer matches on question id, and a stored answer with a null sub-survey
        /// master id matches any requested one; when nothing matches, a new empty answer is created
        /// through SurveyService but is not added to the instance.
        /// </summary>
        public AnswerContentDTO GetAnswerContentById(QuestionDTO question, int? subSurveyMasterQuestionId = default)
        {
            return SurveyInstanceHydrateDto.AnswerContents.FirstOrDefault(ac =>
                       ac.MasterQuestionId == question.QuestionId &&
                       (ac.SubSurveyMasterQuestionId == null || ac.SubSurveyMasterQuestionId == subSurveyMasterQuestionId)) ??
                   SurveyService.CreateAnswerContentForQuestion(question, subSurveyMasterQuestionId);
        }

        /// <summary>
        /// Same matching as GetAnswerContentById but against the last completed instance; returns
        /// null when there is no such instance or no match, and never creates an answer.
        /// </summary>
        public AnswerContentDTO GetPreviousAnswerContentById(QuestionDTO question, int? subSurveyMasterQuestionId = default)
        {
            return LastCompletedInstance?.AnswerContents.FirstOrDefault(ac =>
                ac.MasterQuestionId == question.QuestionId && (ac.SubSurveyMasterQuestionId == null ||
                                                               ac.SubSurveyMasterQuestionId ==
                                                               subSurveyMasterQuestionId));
        }

        /// <summary>
        /// The stream is taken from the caller or, when none is given, captured from the shared
        /// signature pad; deletePreviousImage is passed through to the image repository.
        /// </summary>
        public void SaveSignatureImage(SurveyInstanceQuestionVM question, Stream stream = null,
            bool deletePreviousImage = false)
        {
            // Preview only marks the first document entry as set so the question counts as
            // answered; it expects that entry to exist already.
            if (IsPreview)
            {
                question.AnswerContentDto.AnswerContentDocuments[0].Value = 1;
                return;
            }

            // Records whether this method created the stream, so that only a stream it owns is
            // disposed at the end.
            bool init = false;
            // A blank pad and no caller stream together leave the answer untouched.
            if (stream == null && !BindableSignaturePadView.SignaturePad.IsBlank)
            {
                // Blocks on the asynchronous PNG export of the pad until the image stream is
                // ready.
                stream = BindableSignaturePadView.SignaturePad
                    .GetImageStreamAsync(SignatureImageFormat.Png, true, true)
                    .Result;
                init = true;
            }

            if (stream != null)
            {
                // Rewinds the stream so the image repository reads it from the first byte even
                // after the export or caller has written to it.
                stream.Position = 0;
                // The image is stored against the local instance row, so that row has to exist
                // before the save.
                if (LocalSurveyInstanceId == 0)
                {
                    CreateLocalSurveyInstance();
                }

                // Stored with the server id, local id, question id and sub-survey master id; a
                // returned id of 0 or less is treated as not saved.
                int documentId = _UoW.Images.SaveImageFromStream(SurveyInstanceHydrateDto.SurveyInstanceId,
                    LocalSurveyInstanceId, question.AnswerContentDto.MasterQuestionId,
                    question.AnswerContentDto.SubSurveyMasterQuestionId, 0,
                    stream, deletePreviousImage);
                // Only the first document slot is used: it is added when the list is empty and
                // overwritten otherwise, so a signature holds one image reference.
                if (documentId > 0)
                {
                    if (question.AnswerContentDto.AnswerContentDocuments.Count == 0)
                    {
                        question.AnswerContentDto.AnswerContentDocuments.Add(new AnswerContentDocumentDTO
                        {
                            Value = documentId
                        });
                    }
                    else
                    {
                        question.AnswerContentDto.AnswerContentDocuments[0].Value = documentId;
                    }
                }

                // A caller-supplied stream stays open for the caller to manage.
                if (init)
                {
                    stream.Flush();
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true only outside preview and when the repository returned a completed instance,
        /// which then replaces the in-memory DTO; a null result leaves the current state unchanged.
        /// </summary>
        public bool CompleteSurveyInstance()
        {
            if (!IsPreview)
            {
                var result =
                    _UoW.SurveyInstances.CompleteSurveyInstance(SurveyInstanceHydrateDto.SurveyInstanceId,
                        LocalSurveyInstanceId);

                if (result != null)
                {
                    SurveyInstanceHydrateDto = result;
                    return true;
                }
            }

            return false;
        }

        public void ShareSurveyInstance(EmailInstanceDTO emailInstanceDto)
        {
            _UoW.SurveyInstances.ShareSurveyInstance(emailInstanceDto, SurveyInstanceHydrateDto.SurveyInstanceId,
                LocalSurveyInstanceId);
        }

        /// <summary>
        /// Subscribers receive the server instance id, which is 0 for an instance that was never
        /// uploaded.
        /// </summary>
        public void DeleteSurveyInstance()
        {
            _UoW.SurveyInstances.DeleteSurveyInstance(SurveyInstanceHydrateDto.SurveyInstanceId, LocalSurveyInstanceId);
            MessagingCenter.Send(this, "SurveyStore:SurveyInstanceDeleted", SurveyInstanceHydrateDto.SurveyInstanceId);
        }

        /// <summary>
        /// Ensures a local row exists, uploads its images, then pushes the instance to the server,
        /// blocking until the save completes.
        /// </summary>
        public void SaveSurveyInstance()
        {
            if (IsPreview)
            {
                return;
            }

            if (LocalSurveyInstanceId == 0)
            {
                CreateLocalSurveyInstance();
            }

            // Images are uploaded before the instance so the server save runs after its documents
            // have been sent.
            _UoW.Images.UploadImagesForSurveyInstance(LocalSurveyInstanceId);
            // A null result leaves the local DTO and view models as they were.
            var result = _UoW.SurveyInstances.SaveSurveyInstanceToServer(LocalSurveyInstanceId).Result;
            if (result != null)
            {
                SurveyInstanceHydrateDto = result;
                UpdateViewModelsAfterSave();
            }

            // Sent even when the server save returned null, carrying the local id so an assessment
            // instance can be linked to it.
            MessagingCenter.Send(this, "SurveyStore:CreateAssessmentInstanceAfterSurveyInstanceSaved", LocalSurveyInstanceId);
        }

        /// <summary>
        /// Rebinds each view model to the answer object returned by the server, so later edits
        /// change the saved object instead of the stale pre-save copy.
        /// </summary>
        public void UpdateViewModelsAfterSave()
        {
            foreach (var answer in SurveyInstanceHydrateDto.AnswerContents)
            {
                // The cast assumes every entry in AllQuestions is a SurveyInstanceQuestionVM; a
                // view model whose sub-survey master id is null matches an answer for any
                // sub-survey copy of the same question.
                var question = (SurveyInstanceQuestionVM)MasterQuestionGroupList.SelectMany(qg => qg.AllQuestions)
                    .Where(q => q.AnswerContentDto.MasterQuestionId == answer.MasterQuestionId && (q.AnswerContentDto
                        .SubSurveyMasterQuestionId == null || q.AnswerContentDto.SubSurveyMasterQuestionId ==
                        answer.SubSurveyMasterQuestionId))
                    .FirstOrDefault();
                if (question != null)
                {
                    question.AnswerContentDto = answer;
                }
            }
        }

        /// <summary>
        /// Persists one question's answer: reload the instance from SQLite, add, update or remove
        /// the answer, then write it back or create the local row; RemoveAnswer deletes instead of
        /// saving.
        /// </summary>
        public void SaveAnswerContentForQuestion(SurveyInstanceQuestionVM question, bool RemoveAnswer = false,
            bool isEditSurvey = false)
        {
            // An ordinary save counts as initializing; an edit-mode save passes false to
            // UpdateLocalSurveyInstance.
            var initializingExistingSurvey = !isEditSurvey;

            // Image answers are stored as documents through the image paths and
            // DeleteAnswerContentForQuestion, never through this method.
            if (question.QuestionType == QuestionType.Image)
            {
                return;
            }

            SurveyInstance result = null;

            // The stored JSON replaces the in-memory DTO before any change is made, so the edit is
            // applied to the persisted state; changes made to the DTO elsewhere and not yet saved
            // are discarded here.
            if (LocalSurveyInstanceId != 0)
            {
                result = _sqlUoW.SurveyInstances.GetById<SurveyInstance>(LocalSurveyInstanceId);
                SurveyInstanceHydrateDto = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(result.Data);
            }

            if (RemoveAnswer)
            {
                // Removal matches on question id and sub-survey master id. A stored answer with no
                // sub-survey master id matches any.
                var result2 = SurveyInstanceHydrateDto.AnswerContents.FirstOrDefault(ac =>
                    ac.MasterQuestionId == question.QuestionDto.QuestionId &&
                    (ac.SubSurveyMasterQuestionId == null ||
                     ac.SubSurveyMasterQuestionId == question.AnswerContentDto.SubSurveyMasterQuestionId));

                if (result2 == null)
                {
                    return;
                }

                SurveyInstanceHydrateDto.AnswerContents.Remove(result2);
            }
            else
            {
                // In single-question mode, text answers are trimmed before they are stored.
                if (SurveyDto?.MobileDisplayModeTypeId == (int)MobileDisplayModeType.SingleQuestion)
                {
                    RemoveLeadingOrTrailingSpace(question.AnswerContentDto);
                }

                // A new answer object from the view model is added as-is after being stamped with
                // the server instance id, so the instance and the view model share the same
                // object.
                if (AnswerContentIsNew(question))
                {
                    question.AnswerContentDto.SurveyInstanceId = SurveyInstanceHydrateDto.SurveyInstanceId;
                    SurveyInstanceHydrateDto.AnswerContents.Add(question.AnswerContentDto);
                }
                else
                {
                    // An existing stored answer is updated from the view model rather than
                    // replaced, using the same matching as the removal branch.
                    var answerContent = SurveyInstanceHydrateDto.AnswerContents.FirstOrDefault(ac =>
                        ac.MasterQuestionId == question.QuestionDto.QuestionId && (ac.SubSurveyMasterQuestionId == null ||
                                                                                   ac.SubSurveyMasterQuestionId ==
                                                                                   question.AnswerContentDto
                                                                                       .SubSurveyMasterQuestionId));
                    if (answerContent != null)
                    {
                        SurveyService.UpdateAnswerContentForQuestion(answerContent, question);
                        try
                        {
                            // A signature answer whose stored copy has no document yet but whose
                            // view model has one gets its first document copied in, so a signature
                            // captured before the answer was first stored is not lost.
                            if (question.QuestionType == QuestionType.Signature && question.IsVisible &&
                                question.HasValue && question?.AnswerContentDto?.AnswerContentDocuments?.Count > 0 &&
                                answerContent != null && answerContent?.AnswerContentDocuments?.Count == 0)
                            {
                                SurveyInstanceHydrateDto?.AnswerContents
                                    ?.FirstOrDefault(ac =>
                                        ac.MasterQuestionId == question.QuestionDto.QuestionId &&
                                        (ac.SubSurveyMasterQuestionId == null ||
                                         ac.SubSurveyMasterQuestionId ==
                                         question.AnswerContentDto.SubSurveyMasterQuestionId))
                                    ?.AnswerContentDocuments?.Add(question.AnswerContentDto.AnswerContentDocuments
                                        .FirstOrDefault());
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while copying the signature document is logged and
                            // swallowed, so the answer save still continues.
                            _UoW.Logs.LogMessage(new LogDTO
                            {
                                Message = "Exception in SaveAnswerContentForQuestion Method for Signature Question",
                                Ex = ex
                            });
                        }
                    }
                }
            }

            // Preview stops here, after the in-memory change and before any storage write.
            if (IsPreview)
            {
                return;
            }

            // The first save creates the local row from the whole DTO, so no separate update is
            // needed in that case.
            if (LocalSurveyInstanceId == 0)
            {
                CreateLocalSurveyInstance();
            }
            else
            {
                _UoW.SurveyInstances.UpdateLocalSurveyInstance(LocalSurveyInstanceId, SurveyInstanceHydrateDto,
                    initializingExistingSurvey, LocalAssessmentInstanceId);
            }
        }

        /// <summary>
        /// Whitespace-only or empty text becomes an empty string, and other text is trimmed, so "
        /// abc " is stored as "abc".
        /// </summary>
        public void RemoveLeadingOrTrailingSpace(AnswerContentDTO answerContent)
        {
            foreach (var answerContentActual in answerContent?.AnswerContentVarchars)
            {
                answerContentActual.Value =
                    string.IsNullOrEmpty(answerContentActual.Value) ||
                    string.IsNullOrWhiteSpace(answerContentActual.Value)
                        ? string.Empty
                        : answerContentActual.Value.Trim();
            }
        }

        /// <summary>
        /// value is a document id; the document is searched for across every answer in the
        /// instance, not only the given question's answer.
        /// </summary>
        public void DeleteAnswerContentForQuestion(SurveyInstanceQuestionVM question, int value)
        {
            SurveyInstance result = null;
            if (LocalSurveyInstanceId != 0)
            {
                result = _sqlUoW.SurveyInstances.GetById<SurveyInstance>(LocalSurveyInstanceId);
                SurveyInstanceHydrateDto = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(result.Data);
            }

            // Finds the first answer that holds a document with this value and takes that document
            // entry; when none is found nothing is written.
            var answerContent = SurveyInstanceHydrateDto.AnswerContents.Where(ac =>
                    ac.AnswerContentDocuments.Where(v => v.Value == value).Any())
                .FirstOrDefault()
                ?.AnswerContentDocuments.Where(v => v.Value == value).FirstOrDefault();
            if (answerContent == null)
            {
                return;
            }

            // Finds the owning answer again by document entry so that the entry can be removed
            // from its list.
            var answerContentDto =
                SurveyInstanceHydrateDto.AnswerContents.Where(ac => ac.AnswerContentDocuments.Contains(answerContent)).FirstOrDefault();
            answerContentDto?.AnswerContentDocuments.Remove(answerContent);
            // Always written with the initializing flag set to true, unlike
            // SaveAnswerContentForQuestion.
            _UoW.SurveyInstances.UpdateLocalSurveyInstance(LocalSurveyInstanceId, SurveyInstanceHydrateDto, true, LocalAssessmentInstanceId);
        }

        /// <summary>
        /// Sets LocalSurveyInstanceId either to an existing SQLite row for the same server instance
        /// or to a newly added row, and marks that row as being edited.
        /// </summary>
        public void CreateLocalSurveyInstance()
        {
            if (IsPreview)
            {
                return;
            }

            // Some how the device get two copies of the same survey instance, and then assessment instance and survey instance will have reference issue
            // So in here, check if survey instance ID already exist for this device, than assign LocalSurveyInstanceId to the existing one instead of creating new
            if (SurveyInstanceHydrateDto.SurveyInstanceId > 0 && LocalSurveyInstanceId == 0)
            {
                // Reuses the existing row, overwriting its data with the in-memory DTO before
                // marking it as edited.
                var result = _sqlUoW.SurveyInstances.GetBySurveyInstanceId(SurveyInstanceHydrateDto.SurveyInstanceId);
                if (result != null && result.Id > 0)
                {
                    LocalSurveyInstanceId = result.Id;
                    _UoW.SurveyInstances.UpdateLocalSurveyInstance(LocalSurveyInstanceId, SurveyInstanceHydrateDto);
                    _sqlUoW.SurveyInstances.SetEditingStatus(LocalSurveyInstanceId, true);
                    return;
                }
            }

            // A new row is created for an instance that was never uploaded, or when no row holds
            // its server id.
            LocalSurveyInstanceId = _UoW.SurveyInstances.AddLocalSurveyInstance(SurveyInstanceHydrateDto, true);
            _sqlUoW.SurveyInstances.SetEditingStatus(LocalSurveyInstanceId, true);
        }

        /// <summary>
        /// When the view model's sub-survey master id is null, any stored answer with the same
        /// question id counts as existing; otherwise the stored sub-survey master id must equal it.
        /// </summary>
        public bool AnswerContentIsNew(SurveyInstanceQuestionVM question)
        {
            return !SurveyInstanceHydrateDto.AnswerContents.ToList().Exists(ac =>
                ac.MasterQuestionId == question.QuestionDto.QuestionId &&
                (question.AnswerContentDto.SubSurveyMasterQuestionId == null ||
                    (ac.SubSurveyMasterQuestionId == question.AnswerContentDto.SubSurveyMasterQuestionId)));
        }

        /// <summary>
        /// Sets each root group's badge from its question counts: with 3 visible required questions
        /// all answered it is Complete, with 2 of 3 answered it is Active, with no required
        /// questions and one answer it is Complete, and with no answers it is Inactive.
        /// </summary>
        public void SetGroupCompletionFlag()
        {
            foreach (var masterQuestionGroup in MasterQuestionGroupList)
            {
                // Image questions are excluded from the required counts because their answers are
                // not held as answer values.
                var visibleQuestions = masterQuestionGroup.AllQuestions.Where(x => x.IsVisible &&
                                                                                   x.QuestionType !=
                                                                                   DataModel.Enum.QuestionType.Image)
                    .ToList();

                var requiredQuestionGroupCount =
                    visibleQuestions.Where(x => x.IsRequired).Count();
                var requiredQuestionGroupWithValueCount =
                    visibleQuestions.Where(x => x.IsRequired && x.HasValue).Count();
                // Counts answers across all of the group's questions, hidden ones included, so an
                // answer on a hidden question still prevents the Inactive state.
                var questionGroupWithValueCount = masterQuestionGroup.AllQuestions.Where(x => x.HasValue).Count();

                if ((requiredQuestionGroupCount == 0 && questionGroupWithValueCount > 0) ||
                    (requiredQuestionGroupCount > 0 && requiredQuestionGroupCount == requiredQuestionGroupWithValueCount))
                {
                    masterQuestionGroup.CompletionType = GroupCompletionType.Complete;
                }
                else if (questionGroupWithValueCount > 0)
                {
                    masterQuestionGroup.CompletionType = GroupCompletionType.Active;
                }
                else
                {
                    masterQuestionGroup.CompletionType = GroupCompletionType.Inactive;
                }
            }
        }

        /// <summary>
        /// Only in the vertical-answer list mode: turns the separator on for every question in each
        /// group, then off for the group's last question whether or not that question is visible.
        /// </summary>
        private void UpdateSeparatorLineDisplay()
        {
            if (SurveyDto.MobileDisplayModeTypeId == (int)MobileDisplayModeType.ListVerticalAnswers)
            {
                foreach (var masterQuestionGroup in MasterQuestionGroupList)
                {
                    foreach (var question in masterQuestionGroup.AllQuestions)
                    {
                        ((SurveyInstanceQuestionVM)question).DisplaySeparatorLine = true;
                    }

                    // Uses the last question regardless of visibility, unlike BuildQuestionGroups,
                    // which uses the last visible one.
                    var lastQuestion = masterQuestionGroup.AllQuestions.LastOrDefault();
                    if (lastQuestion != null)
                    {
                        lastQuestion.DisplaySeparatorLine = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first top-level group is read as the root; each of its children, sorted by
        /// OrderBy, becomes one root group item whose AllQuestions is the flattened list of its
        /// nested sections in display order.
        /// </summary>
        private ObservableCollection<RootQuestionGroupItem> BuildQuestionGroups()
        {
            var rootGroup = SurveyDto.QuestionGroups.FirstOrDefault();
            var rootQuestionGroups = new ObservableCollection<RootQuestionGroupItem>();

            if (rootGroup != null)
            {
                // Indexing [0] matches the rootGroup checked above; an empty QuestionGroups list
                // returns an empty collection.
                foreach (var questionGroup in SurveyDto.QuestionGroups[0].QuestionGroupChildren
                    .OrderBy(qg => qg.OrderBy).ToList())
                {
                    var newRootQuestionGroup = new RootQuestionGroupItem
                    {
                        QuestionGroupId = questionGroup.QuestionGroupId,
                        Name = questionGroup.Name,
                        ChildGroups = GetAllQuestionsForGroupAndNestedGroups(questionGroup),
                        AllQuestions = new ObservableCollection<ISurveyQuestionVM<object>>()
                    };

                    // Flattening follows the section order built by
                    // GetAllQuestionsForGroupAndNestedGroups, so AllQuestions runs top to bottom
                    // as displayed.
                    foreach (var childGroup in newRootQuestionGroup.ChildGroups)
                    {
                        foreach (var question in childGroup.Questions)
                        {
                            newRootQuestionGroup.AllQuestions.Add(question);
                        }
                    }

                    // The separator is removed from the last question visible at build time; later
                    // visibility changes are handled by UpdateSeparatorLineDisplay only in list
                    // mode.
                    var lastVisibleQuestion =
                        newRootQuestionGroup.AllQuestions.LastOrDefault(q => q.IsVisible);
                    if (lastVisibleQuestion != null)
                    {
                        lastVisibleQuestion.DisplaySeparatorLine = false;
                    }

                    rootQuestionGroups.Add(newRootQuestionGroup);
                }
            }

            return rootQuestionGroups;
        }

        /// <summary>
        /// Produces a flat list of sections for the group and up to two nested levels below it;
        /// deeper groups are not read.
        /// </summary>
        private ObservableCollection<QuestionGroupItem> GetAllQuestionsForGroupAndNestedGroups(
            QuestionGroupL1DTO rootGroup)
        {
            // The counter runs depth-first across both levels: group 0, first child 1, its
            // children 2 and 3, second child 4, and so on.
            var displayOrder = 0;
            var questionGroupItems = new ObservableCollection<QuestionGroupItem>();

            var newQuestionGroupSection = new QuestionGroupItem
            {
                DisplayOrder = displayOrder,
                NestingLevel = QuestionGroupNestingLevel.Level0,
                QuestionGroupId = rootGroup.QuestionGroupId,
                Title = rootGroup.Name,
                Questions = new ObservableCollection<ISurveyQuestionVM<object>>(CreateViewModelForQuestions(rootGroup
                    .Questions.OrderBy(q => q.QuestionGroupOrder).ToList(), 1))
            };

            questionGroupItems.Add(newQuestionGroupSection);

            // Each child section records its parent's id so the flat list still carries the
            // hierarchy.
            foreach (var childGroupN1 in rootGroup.QuestionGroupChildren.OrderBy(qg => qg.OrderBy).ToList())
            {
                displayOrder++;
                var questionGroupN1Section = new QuestionGroupItem
                {
                    ParentQuestionGroupId = newQuestionGroupSection.QuestionGroupId,
                    DisplayOrder = displayOrder,
                    NestingLevel = QuestionGroupNestingLevel.Level1,
                    QuestionGroupId = childGroupN1.QuestionGroupId,
                    Title = childGroupN1.Name,
                    Questions = new ObservableCollection<ISurveyQuestionVM<object>>(CreateViewModelForQuestions(
                        childGroupN1.Questions.OrderBy(q => q.QuestionGroupOrder).ToList(), 2))
                };

                questionGroupItems.Add(questionGroupN1Section);

                foreach (var childGroupN2 in childGroupN1.QuestionGroupChildren.OrderBy(qg => qg.OrderBy).ToList())
                {
                    displayOrder++;
                    var questionGroupN2Section = new QuestionGroupItem
                    {
                        ParentQuestionGroupId = questionGroupN1Section.QuestionGroupId,
                        DisplayOrder = displayOrder,
                        NestingLevel = QuestionGroupNestingLevel.Level2,
                        QuestionGroupId = childGroupN2.QuestionGroupId,
                        Title = childGroupN2.Name,
                        Questions = new ObservableCollection<ISurveyQuestionVM<object>>(CreateViewModelForQuestions(
                            childGroupN2.Questions.OrderBy(q => q.QuestionGroupOrder).ToList(), 3))
                    };

                    questionGroupItems.Add(questionGroupN2Section);
                }
            }

            return questionGroupItems;
        }

        /// <summary>
        /// Turns question definitions into view models, expanding sub-survey and switch questions
        /// into the questions of their sub-surveys.
        /// </summary>
        private List<ISurveyQuestionVM<object>> CreateViewModelForQuestions(List<QuestionDTO> questions,
            int questionGroupLevel)
        {
            var qList = new List<ISurveyQuestionVM<object>>();

            foreach (var question in questions)
            {
                // Questions without a sub-survey always get one plain view model.
                if (question.SubSurveyId != null)
                {
                    switch ((QuestionType)question.QuestionTypeId)
                    {
                        // Table Repeater - Show one Repeater Button
                        case QuestionType.SubSurvey:
                            // A repeater keeps its own view model and then adds the sub-survey
                            // questions hidden, since false is passed for visibility;
                            // ProcessAdditionalQuestions later shows them when a rating answer
                            // matches.
                            qList.Add(new SurveyInstanceQuestionVM(GetAnswerContentById(question),
                                question, GetPreviousAnswerContentById(question)));
                            qList.AddRange(GetQuestionsForSubSurveyGroup((int)question.SubSurveyId,
                                question.QuestionId, false));
                            AddQuestionRatingAnswerValues(question.QuestionRatingAnswerValues);
                            break;
                        // Switch
                        case QuestionType.Switch:
                            // A switch adds no view model for itself here, only its sub-survey
                            // questions, which take the switch question's own default visibility.
                            qList.AddRange(GetQuestionsForSubSurveyGroup((int)question.SubSurveyId,
                                question.QuestionId, question.IsVisible));
                            break;
                        // Other types that carry a sub-survey id are shown as ordinary questions
                        // and are not expanded.
                        default:
                            qList.Add(new SurveyInstanceQuestionVM(GetAnswerContentById(question),
                                question, GetPreviousAnswerContentById(question)));
                            break;
                    }
                }
                else
                {
                    qList.Add(new SurveyInstanceQuestionVM(GetAnswerContentById(question),
                        question, GetPreviousAnswerContentById(question)));
                }
            }

            return qList;
        }

        /// <summary>
        /// Loads the sub-survey definition and builds view models for every question two group
        /// levels down, binding each answer to subSurveyMasterQuestionId so separate sub-survey
        /// copies keep separate answers.
        /// </summary>
        private List<ISurveyQuestionVM<object>> GetQuestionsForSubSurveyGroup(int subSurveyId,
            int subSurveyMasterQuestionId, bool isVisible = true)
        {
            var qList = new List<ISurveyQuestionVM<object>>();
            // The load is awaited synchronously through Result when the groups are iterated.
            var subSurvey = _UoW.Surveys.GetHydratedSurvey(subSurveyId);
            foreach (var childGroupN1 in subSurvey.Result.QuestionGroups)
            {
                foreach (var childGroupN2 in childGroupN1.QuestionGroupChildren)
                {
                    // Null child group entries are skipped rather than failing the build.
                    if (childGroupN2 == null)
                    {
                        continue;
                    }

                    foreach (var question in childGroupN2.Questions.OrderBy(q => q.QuestionGroupOrder).ToList())
                    {
                        // Nested sub-surveys recurse with this question as the new master and
                        // carry the same visibility down.
                        if (question.SubSurveyId != null)
                        {
                            switch ((QuestionType)question.QuestionTypeId)
                            {
                                case QuestionType.SubSurvey:
                                    qList.Add(new SurveyInstanceQuestionVM(
                                        GetAnswerContentById(question, subSurveyMasterQuestionId), question,
                                        GetPreviousAnswerContentById(question, subSurveyMasterQuestionId))
                                    {
                                        IsVisible = isVisible
                                    });
                                    qList.AddRange(GetQuestionsForSubSurveyGroup((int)question.SubSurveyId,
                                        question.QuestionId, isVisible));
                                    AddQuestionRatingAnswerValues(question.QuestionRatingAnswerValues);
                                    break;
                                // Switch
                                case QuestionType.Switch:
                                    // Inside a sub-survey a switch is added but always hidden,
                                    // while its own sub-questions still take the inherited
                                    // visibility.
                                    qList.Add(new SurveyInstanceQuestionVM(
                                        GetAnswerContentById(question, subSurveyMasterQuestionId), question,
                                        GetPreviousAnswerContentById(question, subSurveyMasterQuestionId))
                                    {
                                        IsVisible = false
                                    });
                                    // No display data for controlling questions in this switch for the time being
                                    qList.AddRange(GetQuestionsForSubSurveyGroup((int)question.SubSurveyId,
                                        question.QuestionId, isVisible));
                                    break;
                                default:
                                    qList.Add(new SurveyInstanceQuestionVM(
                                        GetAnswerContentById(question, subSurveyMasterQuestionId), question,
                                        GetPreviousAnswerContentById(question, subSurveyMasterQuestionId))
                                    {
                                        IsVisible = isVisible
                                    });
                                    break;
                            }
                        }
                        else
                        {
                            qList.Add(new SurveyInstanceQuestionVM(
                                GetAnswerContentById(question, subSurveyMasterQuestionId), question,
                                GetPreviousAnswerContentById(question, subSurveyMasterQuestionId))
                            {
                                IsVisible = isVisible
                            });
                        }
                    }
                }
            }

            return qList;
        }

        /// <summary>
        /// Collects, across the whole survey, the displayed rating values that decide when
        /// sub-questions appear; the list is created on the first call.
        /// </summary>
        private void AddQuestionRatingAnswerValues(IList<QuestionRatingAnswerValueDTO> questionRatingAnswerValues)
        {
            if (QuestionRatingAnswerValues == null)
            {
                QuestionRatingAnswerValues = new List<QuestionRatingAnswerValueDTO>();
            }
            
            // Rating values with IsDisplayed false are dropped and never trigger sub-questions.
            QuestionRatingAnswerValues.AddRange(questionRatingAnswerValues.Where(q => q.IsDisplayed));
        }

        /// <summary>
        /// Shows and requires a question's sub-questions when one of its selected values matches a
        /// rating value, and hides and unrequires them otherwise; questions with no rating values
        /// are ignored.
        /// </summary>
        public void ProcessAdditionalQuestions(SurveyInstanceQuestionVM question)
        {
            if (QuestionRatingAnswerValues == null || !QuestionRatingAnswerValues.Exists(q => q.QuestionId == question.QuestionDto.QuestionId))
            {
                return;
            }

            // Sub-questions are the view models whose answer is bound to this question as
            // sub-survey master.
            var questionList = MasterQuestionGroupList.SelectMany(qg => qg.AllQuestions.Where(q =>
                    q.AnswerContentDto.SubSurveyMasterQuestionId == question.QuestionDto.QuestionId)).ToList();

            // Find if any additional question need to be displayed or required
            var showAdditionalQuestions = QuestionRatingAnswerValues.Exists(qrav =>
                qrav.QuestionId == question.QuestionDto.QuestionId && question.AnswerContentDto.AnswerContentValues.Any(
                    a => a.Value == qrav.ValueListValueId));
            // Same test as the visibility flag, so sub-questions are required exactly when they
            // are shown; with rating value {QuestionId 10, ValueListValueId 3} and value 3
            // selected on question 10, its sub-questions become visible and required.
            var isRequired = QuestionRatingAnswerValues.Exists(qrav =>
                qrav.QuestionId == question.QuestionDto.QuestionId && question.AnswerContentDto.AnswerContentValues.Any(
                    a => a.Value == qrav.ValueListValueId));

            // Nested sub-survey masters pass the change down through ShowAdditionalQuestions
            // instead of being set directly.
            foreach (SurveyInstanceQuestionVM q in questionList)
            {
                if (q.QuestionDto.SubSurveyId != null)
                {
                    ShowAdditionalQuestions(q, showAdditionalQuestions, isRequired);
                }
                else
                {
                    // Geolocation sub-questions stay hidden in every case.
                    q.IsVisible = q.QuestionDto.QuestionTypeId == (int)QuestionType.GeoLocation ? false : showAdditionalQuestions;
                    q.IsRequired = isRequired;
                }
            }

            question.AdditionalQuestionsShown = showAdditionalQuestions;
            question.AdditionalQuestionsRequired = isRequired;

            // Refreshes separators because the set of visible questions may have changed.
            UpdateSeparatorLineDisplay();
        }

        /// <summary>
        /// Recursively sets visibility for every sub-question under the given master; geolocation
        /// questions stay hidden.
        /// </summary>
        public void ShowAdditionalQuestions(SurveyInstanceQuestionVM question, bool showAdditionalQuestions,
            bool isRequired = false)
        {
            question.AdditionalQuestionsShown = showAdditionalQuestions;
            var questionList = MasterQuestionGroupList.SelectMany(qg => qg.AllQuestions.Where(q =>
                    q.AnswerContentDto.SubSurveyMasterQuestionId == question.QuestionDto.QuestionId)).ToList();
            foreach (SurveyInstanceQuestionVM q in questionList)
            {
                if (q.QuestionDto.SubSurveyId != null)
                {
                    // The recursive call omits isRequired, so questions two or more levels down
                    // are set to not required even when the top level is required.
                    ShowAdditionalQuestions(q, showAdditionalQuestions);
                }
                else
                {
                    q.IsVisible = q.QuestionDto.QuestionTypeId == (int)QuestionType.GeoLocation ? false : showAdditionalQuestions;
                    q.IsRequired = isRequired;
                }
            }
        }

        /// <summary>
        /// Returns the first view model across all groups with this question id, or null;
        /// sub-survey copies sharing the id are not told apart.
        /// </summary>
        private SurveyInstanceQuestionVM LookupQuestion(int questionId)
        {
            return (SurveyInstanceQuestionVM)MasterQuestionGroupList.SelectMany(qg => qg.AllQuestions
                    .Where(q => q.QuestionDto.QuestionId == questionId))
                .FirstOrDefault();
        }

        /// <summary>
        /// Keeps only active rules and actions and gathers each rule's filter in rule order, so
        /// ProcessRules can look up the rule that owns a filter.
        /// </summary>
        private void BuildRulesAndActions(SurveyDTO survey)
        {
            SurveyRules = survey.Rules.ToList().FindAll(r => r.IsActive);
            SurveyActions = survey.Actions.ToList().FindAll(a => a.IsActive);
            QuestionFilters = new List<FilterDTO>();
            // Get All Question Filters
            foreach (var rule in SurveyRules)
            {
                QuestionFilters.Add(rule.Filter);
            }
        }

        /// <summary>
        /// Re-evaluates every rule whose filter mentions this question; passing rules queue their
        /// actions to apply, failing rules queue theirs to undo, and both lists are applied across
        /// all groups.
        /// </summary>
        public void ProcessRules(SurveyInstanceQuestionVM question)
        {
            // A filter is involved when any of its question conditions refers to this question id.
            var filtersWithQuestion = QuestionFilters.FindAll(qf =>
                qf.Conditions.Any(qg => qg.QuestionConditions.Any(qc => qc.QuestionId == question.QuestionDto.QuestionId)));
            // Question isn't involved in any rules
            if (filtersWithQuestion.Count == 0)
            {
                return;
            }

            var actionsToApply = new List<ActionDTO>();
            var actionsToUndo = new List<ActionDTO>();
            foreach (var filter in filtersWithQuestion)
            {
                // Finds the owning rule by its Filter being this filter.
                var rule = SurveyRules.FirstOrDefault(r => r.Filter == filter);
                if (EvaluateFilter(filter, question))
                {
                    // Filter Passed
                    actionsToApply.AddRange(SurveyActions.FindAll(a =>
                        rule.RuleActions.ToList().Exists(ra => ra.ActionId == a.ActionId)));
                }
                else
                {
                    // Some Action needs to be reset/undone
                    actionsToUndo.AddRange(SurveyActions.FindAll(a =>
                        rule.RuleActions.ToList().Exists(ra => ra.ActionId == a.ActionId)));
                }
            }

            // Undo and apply can hide questions and clear their answers, and that in turn calls
            // ProcessRules again, so changes cascade through dependent rules.
            ApplyActionsToQuestions(actionsToApply, actionsToUndo);
            UpdateSeparatorLineDisplay();
        }

        /// <summary>
        /// Combines the filter's condition results with And or Or; any operator other than And is
        /// treated as Or.
        /// </summary>
        private bool EvaluateFilter(FilterDTO filter, SurveyInstanceQuestionVM question)
        {
            var logicalOperator = (LogicalOperator)filter.LogicalOperatorId;
            // And starts as true when there is at least one condition and Or starts as false, so a
            // filter with no conditions fails either way.
            var passedFilter = filter.Conditions.Count > 0 && logicalOperator == LogicalOperator.And;
            var passedCondition = false;
            // Each condition's result is the last value evaluated across its question conditions.
            foreach (var condition in filter.Conditions)
            {
                foreach (var questionCondition in condition.QuestionConditions)
                {
                    // Conditions about other questions are evaluated against their current view
                    // model, found through the condition's first question id; when no view model
                    // is found, passedCondition keeps its previous value.
                    if (questionCondition.QuestionId != question.QuestionDto.QuestionId)
                    {
                        var controllingQuestion = LookupQuestion(condition.QuestionConditions.First().QuestionId);
                        if (controllingQuestion != null)
                        {
                            passedCondition = RulesAndActionsService.EvaluateCondition(condition, controllingQuestion);
                        }
                    }
                    else
                    {
                        passedCondition = RulesAndActionsService.EvaluateCondition(condition, question);
                    }
                }

                // With And, conditions true then false give false; with Or, a single true
                // condition makes the filter pass.
                if (logicalOperator == LogicalOperator.And)
                {
                    passedFilter = passedFilter && passedCondition;
                }
                else
                {
                    passedFilter = passedFilter || passedCondition;
                }
            }

            return passedFilter;
        }

        /// <summary>
        /// Undo runs before apply within each root group, so when an action is in both lists the
        /// applied state wins.
        /// </summary>
        private void ApplyActionsToQuestions(List<ActionDTO> ActionsToApply, List<ActionDTO> ActionsToUndo)
        {
            // Hide/Show Questions
            // Now this is a 2 step process: 
            //  FIRST we need to reset any actions that may conflict
            //  SECOND, apply the new actions
            foreach (var currentGroup in MasterQuestionGroupList)
            {
                // Undo any conflicting actions
                if (ActionsToUndo.Count > 0)
                {
                    ApplyActions(ActionsToUndo, currentGroup, true);
                }

                // Apply any new actions
                if (ActionsToApply.Count > 0)
                {
                    ApplyActions(ActionsToApply, currentGroup, false);
                }
            }
        }

        /// <summary>
        /// action is true for undo and false for apply: applying Hide hides, undoing it shows;
        /// applying Show shows, undoing it hides; applying Require requires, undoing it unrequires;
        /// applying DoNotRequire unrequires, undoing it requires.
        /// </summary>
        private void ApplyActions(List<ActionDTO> actions, RootQuestionGroupItem currentGroup, bool action)
        {
            if (currentGroup == null)
            {
                return;
            }

            // The variable names describe undo; on apply, hideQuestion is false and showQuestion
            // is true.
            var hideQuestion = action;
            var showQuestion = !action;

            // Hide action ---------------------------------------------------------
            foreach (var HideAction in actions.FindAll(a => a.ActionTypeId == (int)ActionType.Hide))
            {
                // Targets are questions named by the action or bound to a named question as
                // sub-survey master, limited to questions whose group is one of this root group's
                // sections.
                foreach (SurveyInstanceQuestionVM question in
                    currentGroup.AllQuestions.ToList().FindAll(q =>
                        HideAction.ActionQuestions.ToList().Exists(a =>
                            q.QuestionDto.QuestionId == a.QuestionId || q.AnswerContentDto.SubSurveyMasterQuestionId ==
                            a.QuestionId) &&
                        currentGroup.ChildGroups.ToList().Exists(x => x.QuestionGroupId == q.QuestionDto.QuestionGroupId)))
                {
                    if (question.IsVisible != hideQuestion)
                    {
                        // Sub-survey masters have their sub-questions hidden and cleared before
                        // their own visibility changes.
                        if (question.HasAdditionalQuestions)
                        {
                            ClearSubSuveyQuestions(question);
                        }

                        question.IsVisible = hideQuestion;

                        // Clear values if it is hidden
                        if (!question.IsVisible && question.HasValue)
                        {
                            // A newly hidden answered question loses its stored answer and re-runs
                            // its own rules, since dependents may have relied on its value.
                            ClearAndResetQuestion(question);
                            ProcessRules(question);
                        }
                    }
                }
            }

            // Do Not Require action ---------------------------------------------------------
            foreach (var DoNotRequireAction in actions.FindAll(a => a.ActionTypeId == (int)ActionType.DoNotRequire))
            {
                foreach (SurveyInstanceQuestionVM question in
                    currentGroup.AllQuestions.ToList().FindAll(q =>
                        DoNotRequireAction.ActionQuestions.ToList().Exists(a =>
                            q.QuestionDto.QuestionId == a.QuestionId || q.AnswerContentDto.SubSurveyMasterQuestionId ==
                            a.QuestionId) &&
                        currentGroup.ChildGroups.ToList().Exists(x => x.QuestionGroupId == q.QuestionDto.QuestionGroupId)))
                {
                    // Undoing DoNotRequire requires the question again and shows it if it is
                    // hidden; applying it leaves the question optional and hides it again if the
                    // definition hides it by default.
                    if (question.IsRequired != hideQuestion)
                    {
                        if (question.HasAdditionalQuestions)
                        {
                            ClearSubSuveyQuestions(question);
                        }

                        question.IsRequired = hideQuestion;

                        // if it is not required, but currently hidden, make visible
                        if (hideQuestion && !question.IsVisible)
                        {
                            question.IsVisible = true;
                        }

                        // if it is not required and not visible by default, hide it
                        if (!hideQuestion && !question.QuestionDto.IsVisible)
                        {
                            // Going back to the definition's hidden default also clears any answer
                            // given while the question was shown.
                            question.IsVisible = false;
                            if (question.HasValue)
                            {
                                ClearAndResetQuestion(question);
                                ProcessRules(question);
                            }
                        }
                    }
                }
            }

            // Show action ---------------------------------------------------------
            foreach (var ShowAction in actions.FindAll(a => a.ActionTypeId == (int)ActionType.Show))
            {
                foreach (SurveyInstanceQuestionVM question in
                    currentGroup.AllQuestions.ToList().FindAll(q =>
                        ShowAction.ActionQuestions.ToList().Exists(a =>
                            q.QuestionDto.QuestionId == a.QuestionId || q.AnswerContentDto.SubSurveyMasterQuestionId ==
                            a.QuestionId) &&
                        currentGroup.ChildGroups.ToList().Exists(x => x.QuestionGroupId == q.QuestionDto.QuestionGroupId)))
                {
                    // Changes only when visibility differs, which avoids clearing and rule re-runs
                    // for questions already in the target state.
                    if (question.IsVisible != showQuestion)
                    {
                        if (question.HasAdditionalQuestions)
                        {
                            ClearSubSuveyQuestions(question);
                        }

                        question.IsVisible = showQuestion;

                        // Clear values if it is hidden
                        if (!question.IsVisible && question.HasValue)
                        {
                            ClearAndResetQuestion(question);
                            ProcessRules(question);
                        }
                    }
                }
            }

            // Require action ---------------------------------------------------------
            foreach (var RequireAction in actions.FindAll(a => a.ActionTypeId == (int)ActionType.Require))
            {
                foreach (SurveyInstanceQuestionVM question in
                    currentGroup.AllQuestions.ToList().FindAll(q =>
                        RequireAction.ActionQuestions.ToList().Exists(a =>
                            q.QuestionDto.QuestionId == a.QuestionId || q.AnswerContentDto.SubSurveyMasterQuestionId ==
                            a.QuestionId) &&
                        currentGroup.ChildGroups.ToList().Exists(x => x.QuestionGroupId == q.QuestionDto.QuestionGroupId)))
                {
                    // Also runs when only visibility differs, so a required question that became
                    // hidden is shown again on apply.
                    if (question.IsRequired != showQuestion || showQuestion != question.IsVisible)
                    {
                        if (question.HasAdditionalQuestions)
                        {
                            ClearSubSuveyQuestions(question);
                        }

                        // Applying Require makes the question required and visible; undoing it
                        // makes it optional and returns it to hidden when the definition hides it
                        // by default, clearing any answer.
                        question.IsRequired = showQuestion;

                        // if it is required and hidden, make it visible
                        if (showQuestion && !question.IsVisible)
                        {
                            question.IsVisible = true;
                        }

                        // if it is not required and not visible by default, hide it
                        if (!showQuestion && !question.QuestionDto.IsVisible)
                        {
                            question.IsVisible = false;
                            if (question.HasValue)
                            {
                                ClearAndResetQuestion(question);
                                ProcessRules(question);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the rating-driven state, then hides all sub-questions and recursively clears
        /// those that are hidden and still hold a value or images.
        /// </summary>
        private void ClearSubSuveyQuestions(SurveyInstanceQuestionVM question)
        {
            ProcessAdditionalQuestions(question);
            // Hiding is forced after the rating recompute, so sub-questions end hidden whatever
            // the current answer.
            ShowAdditionalQuestions(question, false);
            var subSurveyList = MasterQuestionGroupList.SelectMany(qg => qg.AllQuestions.Where(q =>
                q.AnswerContentDto.SubSurveyMasterQuestionId == question.QuestionDto.QuestionId)).ToList();
            foreach (SurveyInstanceQuestionVM subQuestion in subSurveyList)
            {
                if (subQuestion.QuestionDto.SubSurveyId != null)
                {
                    ClearSubSuveyQuestions(subQuestion);
                }

                // Only sub-questions that are hidden at this point are cleared; all of them were
                // just hidden above.
                if (!subQuestion.IsVisible)
                {
                    if (subQuestion.HasValue || subQuestion.ImageValues.Any())
                    {
                        ClearAndResetQuestion(subQuestion);
                        ProcessRules(subQuestion);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a question's stored answer or its image documents, then gives it a fresh empty
        /// answer bound to the same sub-survey master id.
        /// </summary>
        private void ClearAndResetQuestion(SurveyInstanceQuestionVM question)
        {
            // Each image document is removed from the instance JSON and its row is deleted from
            // the image table; the count message is sent with the first document id before the
            // list is replaced.
            if (question.ImageValues.Any())
            {
                foreach (var image in question.ImageValues)
                {
                    DeleteAnswerContentForQuestion(question, image.DocumentId);
                    _sqlUoW.Images.Delete<TelviVo.SQLiteAccess.Tables.Image>(image.DocumentId);
                }

                MessagingCenter.Send(this, "ImageSourceListItem:UpdateImageCount",
                    question.ImageValues.FirstOrDefault().DocumentId);
                question.ImageValues = new ObservableCollection<ImageSourceListItem>();
            }
            else
            {
                // Non-image answers are removed through the normal save path with RemoveAnswer
                // set, using the static edit flag.
                SaveAnswerContentForQuestion(question, true, IsEditSurvey);
            }

            // The new answer is created after the removal, because the removal looks up the stored
            // answer by the old answer's sub-survey master id.
            question.AnswerContentDto =
                SurveyService.CreateAnswerContentForQuestion(question.QuestionDto,
                    question.AnswerContentDto.SubSurveyMasterQuestionId);
            SurveyService.ClearAnswerForQuestion(question);
        }

        /// <summary>
        /// Fills defaults for unsaved visible questions, in every group or only in the group whose
        /// id is given, and saves every question that ends up with an answer.
        /// </summary>
        public void SaveAllDefaultAnswers(int? questionGroupId = default)
        {
            foreach (var masterQuestionGroup in questionGroupId == null
                ? MasterQuestionGroupList.ToList()
                : MasterQuestionGroupList.Where(x => x.QuestionGroupId == questionGroupId).ToList())
            {
                // Only visible questions with an unsaved answer (id 0) are considered, plus
                // calculation questions, which are re-saved every time.
                foreach (SurveyInstanceQuestionVM question in masterQuestionGroup.AllQuestions.Where(x =>
                    x.IsVisible == true && (x.AnswerContentDto.AnswerContentId == 0 ||
                    x.QuestionType == DataModel.Enum.QuestionType.Calculation)))
                {
                    if (question.AnswerContentDto == null)
                    {
                        question.AnswerContentDto =
                            SurveyService.CreateAnswerContentForQuestion(question.QuestionDto);
                    }

                    // A default is applied only when the question has no value, its type supports
                    // defaults and the definition has a non-blank DefaultAnswer.
                    if (!question.HasValue &&
                        SurveyService.QuestionsWithDefaultAnswers.Contains(question.QuestionType) &&
                        !string.IsNullOrWhiteSpace(question.QuestionDto.DefaultAnswer))
                    {
                        switch (question.QuestionType)
                        {
                            case QuestionType.Text:
                                question.AnswerContentDto.AnswerContentVarchars[0].Value =
                                    question.QuestionDto.DefaultAnswer;
                                break;
                            case QuestionType.DateTime:
                                // For date-time questions the default text is not used; the
                                // current time is clamped to MinValue and MaxValue when they
                                // parse, so with a minimum later than now the minimum is stored.
                                if (!string.IsNullOrWhiteSpace(question.QuestionDto.MinValue))
                                {
                                    if (DateTime.TryParse(question.QuestionDto.MinValue, out DateTime minDate))
                                    {
                                        if (DateTime.Compare(DateTime.Now.ToLocalTime(), minDate) < 0)
                                        {
                                            question.AnswerContentDto.AnswerContentDatetimeoffsets[0].Value =
                                                (DateTimeOffset)minDate;
                                            break;
                                        }
                                    }
                                }

                                // With a maximum earlier than now, the maximum is stored.
                                if (!string.IsNullOrWhiteSpace(question.QuestionDto.MaxValue))
                                {
                                    if (DateTime.TryParse(question.QuestionDto.MaxValue, out DateTime maxDate))
                                    {
                                        if (DateTime.Compare(DateTime.Now.ToLocalTime(), maxDate) > 0)
                                        {
                                            question.AnswerContentDto.AnswerContentDatetimeoffsets[0].Value =
                                                (DateTimeOffset)maxDate;
                                            break;
                                        }
                                    }
                                }

                                // Within the bounds, or when neither bound parses, the current
                                // local time is stored.
                                question.AnswerContentDto.AnswerContentDatetimeoffsets[0].Value =
                                    DateTime.Now.ToLocalTime();
                                break;
                            case QuestionType.Date:
                                // Date questions store today's date combined with the current time
                                // of day, converted to UTC.
                                question.AnswerContentDto.AnswerContentDatetimeoffsets[0].Value =
                                    new DateTimeOffset(DateTime.Today.Add(DateTime.Now.ToLocalTime().TimeOfDay)
                                        .ToUniversalTime());
                                break;
                        }
                    }

                    // Questions still without an answer after defaults are not saved, so no empty
                    // answer rows are written.
                    if (SurveyService.QuestionHasAnswer(question.QuestionType, question.QuestionDisplayType,
                        question.AnswerContentDto))
                    {
                        SaveAnswerContentForQuestion(question);
                    }
                }
            }
        }

        /// <summary>
        /// Replays rating-driven sub-questions and then rules for a reopened instance, so that
        /// visibility and required flags match the stored answers.
        /// </summary>
        private void InitializeExistingSurveyInstance()
        {
            // Rating values run first so that sub-questions already exist in their shown state
            // when rules are evaluated.
            if ((QuestionRatingAnswerValues != null) && (QuestionRatingAnswerValues.Count > 0))
            {
                foreach (var questionGroup in MasterQuestionGroupList)
                {
                    var matchingQuestions = questionGroup.AllQuestions.Where(q => QuestionRatingAnswerValues
                        .Exists(qrav => q.QuestionDto.QuestionId == qrav.QuestionId))
                        .ToList();
                    foreach (SurveyInstanceQuestionVM SavedRuleAnswerQuestion in matchingQuestions)
                    {
                        ProcessAdditionalQuestions(SavedRuleAnswerQuestion);
                    }
                }
            }

            // Every question mentioned in any filter condition re-runs its rules, so a question
            // used by several rules triggers several evaluations.
            if ((QuestionFilters != null) && (QuestionFilters.Count > 0))
            {
                foreach (var questionGroup in MasterQuestionGroupList)
                {
                    var matchingQuestions = questionGroup.AllQuestions.Where(q => QuestionFilters.Any(qf =>
                        qf.Conditions.Any(c => c.QuestionConditions.Any(qc => qc.QuestionId == q.QuestionDto.QuestionId))))
                        .ToList();
                    foreach (SurveyInstanceQuestionVM SavedRuleAnswerQuestion in matchingQuestions)
                    {
                        ProcessRules(SavedRuleAnswerQuestion);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the instance counts as complete enough: when the survey requires all
        /// required questions, every visible required question must have a valid value; otherwise
        /// only the groups that are not Inactive are checked, and at least one group must be
        /// Complete.
        /// </summary>
        public bool HasAllRequiredQuestionActiveAndCompleteHaveValue()
        {
            // With no visible required questions, the result is true.
            if (SurveyDto.IsRequiredQuestionsAnswered)
            {
                var requiredQuestionGroupList = MasterQuestionGroupList?.SelectMany(x => x.AllQuestions)
                    ?.Where(x => x.IsRequired == true && x.IsVisible == true).ToList();
                if (requiredQuestionGroupList == null || requiredQuestionGroupList.Count == 0)
                {
                    return true;
                }

                var requiredCompletedQuestionGroupCount = requiredQuestionGroupList.Where(x =>
                        x.HasValue &&
                        SurveyService.AnswerIsValid(x.QuestionDto, x.AnswerContentDto, x.QuestionType))
                    .Count();
                return requiredQuestionGroupList.Count() == requiredCompletedQuestionGroupCount;
            }
            else if (SurveyDto.IsRequiredQuestionsAnswered == false)
            {
                // Example: groups Complete, Active and Inactive; the required questions of the
                // first two are checked, and one invalid answer among them gives false.
                if (MasterQuestionGroupList.Any(x => x.CompletionType == GroupCompletionType.Complete))
                {
                    var requiredQuestionGroupList = MasterQuestionGroupList
                        ?.Where(x => x.CompletionType != GroupCompletionType.Inactive)?.SelectMany(x => x.AllQuestions)
                        ?.Where(x => x.IsRequired == true && x.IsVisible == true).ToList();
                    if (requiredQuestionGroupList == null || requiredQuestionGroupList.Count == 0)
                    {
                        return true;
                    }

                    var requiredCompletedQuestionGroupCount = requiredQuestionGroupList.Where(x =>
                            x.HasValue &&
                            SurveyService.AnswerIsValid(x.QuestionDto, x.AnswerContentDto, x.QuestionType))
                        .Count();
                    return requiredQuestionGroupList.Count() == requiredCompletedQuestionGroupCount;
                }
            }

            // Reached when no group is Complete in the non-strict mode, so an untouched survey
            // returns false.
            return false;
        }
    }
}
