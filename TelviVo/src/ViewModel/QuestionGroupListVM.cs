/*
 * View model for a page listing the root question groups of one survey instance, with commands to
 * complete, share, upload and delete that instance. It keeps no answer data of its own. Every
 * computed property reads the SurveyStore passed to the constructor, and some also read the
 * instance's SQLite row, each time they are read. UpdateProperties raises change notifications so
 * bound controls read them again. Selecting a group builds a question page view model, chosen by
 * the survey's display mode, and pushes it. Saves from the question pages and synchronization
 * trigger messages that refresh this page, and CleanupPage must run when the page leaves so the
 * editing flag is released and the subscriptions are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using TelviVo.Services;
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.ViewModel.Stores;
using TelviVo.ViewModel.Interfaces;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Repository;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Enum;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.ViewModel
{
	public class QuestionGroupListVM : ViewModelBase
	{
		#region Fields
		
		/// <summary>
		/// Survey definition captured at construction; supplies the name used in dialog titles and
		/// page titles, and is broadcast in the survey tab update message.
		/// </summary>
		private SurveyDTO _survey;
		/// <summary>
		/// Re-entry guard shared by the share, upload and delete commands. Each command sets it
		/// only after its own checks and clears it in finally, so a second tap while one runs is
		/// ignored.
		/// </summary>
		private bool _commandIsRunning = false;
		/// <summary>
		/// Set by CleanupPage just before it offers completion, so CompleteSurveyInstance uses the
		/// softer wording and does not pop the page. CompleteSurveyInstance resets it at its end.
		/// </summary>
		private bool _cleanupCalled = false;

		#endregion
		
		#region Public Properties

		public ICommand DetailTapCommand { get; protected set; }
		public ICommand CompleteCommand { get; protected set; }
		public ICommand CompleteShareCommand { get; protected set; }
		public ICommand ShareCommand { get; protected set; }
		public ICommand DeleteCommand { get; protected set; }
		public ICommand UploadCommand { get; protected set; }
		/// <summary>
		/// Built lazily by CreateShareConfig and set to null after a completion attempt, so the
		/// next share rebuilds it with the instance's new Completed state.
		/// </summary>
		private ShareInstanceConfig _shareConfig { get; set; }
		private List<string> DetailViewButtons { get; set; }
		public SurveyStore LocalSurveyStore { get; set; }

		public string StatusMessage { get { return GetStatusMessage(); } }

		public string UploadStatusMessage { get { return GetUploadStatusMessage(); } }

		public string SurveyScoreDisplayText {
			get
			{
				// Sums the per-group scores last computed by UpdateScoresForSurveyAndGroups; this
				// getter does not recalculate them.
				var totalScore = LocalSurveyStore.MasterQuestionGroupList.Select(x => x.GroupActualScore).Sum();
				var totalMaxScore = LocalSurveyStore.MasterQuestionGroupList.Select(x => x.GroupMaxScore).Sum();

				// A zero maximum, as for a survey with no scored questions, yields "0" instead of
				// calling the service.
				if (totalMaxScore > 0)
				{
					return SurveyService.GetScoreDisplayText(totalScore, totalMaxScore);
				}
				return "0";
			}
		}

		public string ConditionCalculationDisplayText
		{
			get
			{
				// Flattens the questions of every root group so the condition calculation sees the
				// whole survey at once.
				var allQuestions = LocalSurveyStore.MasterQuestionGroupList.SelectMany(x => x.AllQuestions).ToList();
				return SurveyService.GetConditionCalculationDisplayText(LocalSurveyStore.SurveyDto, LocalSurveyStore.SurveyInstanceHydrateDto, allQuestions.Select(x => x.QuestionDto).ToList());

			}
		}

		public bool CompleteEnabled
		{
			get
			{
				// A new, unsaved instance can be completed whenever the store allows it. An
				// existing one must have a local or server id, must not already be completed, and
				// must have every required active question answered.
				if (LocalSurveyStore.CanComplete)
				{
					if (!_isNewInstance)
					{
						if (LocalSurveyStore.LocalSurveyInstanceId > 0 || LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId > 0)
						{
							if (!LocalSurveyStore.SurveyInstanceHydrateDto.Completed.HasValue)
							{
								return LocalSurveyStore.HasAllRequiredQuestionActiveAndCompleteHaveValue();
							}
						}
						return false;
					}
					return true;
				}
				return false;
			}
		}

		public bool ShareEnabled
		{
			// Sharing needs a saved instance, either a local row or a server id.
			get { return (LocalSurveyStore.LocalSurveyInstanceId > 0 || LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId > 0); }
		}

		public bool DeleteEnabled
		{
			get
			{
				return (LocalSurveyStore.CanDelete && (LocalSurveyStore.LocalSurveyInstanceId > 0 || LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId > 0));
			}
		}

		public bool ShowSurveyScore {
			get
			{
				return (LocalSurveyStore.ScoringEnabled && LocalSurveyStore.ShowScoringSurvey);
			}
		}

		public bool ShowConditionCalculation 
		{
			get
			{
				// The calculated condition is shown only after the instance has been completed.
				return (LocalSurveyStore.ScoringEnabled && LocalSurveyStore.ShowConditionCalculation && LocalSurveyStore.SurveyInstanceHydrateDto.Completed.HasValue);
			}
		}

		public bool ShowGroupScore {
			get
			{
				return (LocalSurveyStore.ScoringEnabled && (LocalSurveyStore.ShowScoringQuestionGroup));
			}
		}

		public bool ShowUploadStatus {
			get
			{
				// Needs a local row. The status shows if an upload is pending (DoSync) or the row
				// has synced at least once (SyncDate set). The row is looked up by id on each
				// read.
				return (LocalSurveyStore.LocalSurveyInstanceId > 0 && (SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId).DoSync || SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId).SyncDate != DateTimeOffset.MinValue));
			}
		}

		public bool InstanceIsUploaded
		{
			get
			{
				// Uploaded means the status is shown and nothing is waiting to sync.
				return ShowUploadStatus && !SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId).DoSync;
			}
		}

		public int ModuleContentId { get; set; }
		private bool _updateAssessment { get; set; }
		private bool _isNewInstance { get; set; }
		/// <summary>
		/// Set-only property bound to the list selection; a null selection is ignored.
		/// </summary>
		public RootQuestionGroupItem SelectedQuestionGroup {
			set
			{
				if (value == null) return;
				// An existing instance with a pending upload blocks opening a group while the
				// device is online, and shows the upload dialog instead. Offline, or once
				// uploaded, the group opens normally.
				if (!_isNewInstance && !this.InstanceIsUploaded && UoW.Admins.ConnectedToNetwork() && this.ShowUploadStatus)
				{
					NotificationService.DialogService.ShowLoading(_survey.Name, "Please wait, this Survey Instance is being uploaded.", true);
				}
				else
				{
					OnQuestionGroupSelected(value);
				}
				NotifyPropertyChanged("SelectedQuestionGroup");
			}
		}

		#endregion

		#region Constructor

		public QuestionGroupListVM(SurveyStore surveyStore, bool updateAssessment = false)
		{
			_updateAssessment = updateAssessment;
			LocalSurveyStore = surveyStore;
			_survey = surveyStore.SurveyDto;

			// New means the instance has neither a local row id nor a server id.
			_isNewInstance = (LocalSurveyStore.LocalSurveyInstanceId == 0 && LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId == 0);
			// Marks the local row as being edited. CleanupPage clears the flag under the same
			// condition.
			if (!_isNewInstance && !LocalSurveyStore.IsPreview)
			{
				SqlUoW.SurveyInstances.SetEditingStatus(LocalSurveyStore.LocalSurveyInstanceId, true);
			}

			// Group scores are computed once up front so the totals reflect the stored answers
			// before any edit.
			if (ShowSurveyScore || ShowGroupScore)
			{
				UpdateScoresForSurveyAndGroups();
			}
			DetailTapCommand = new Command(OnDetailedTapped);
			CompleteCommand = new Command(CompleteSurveyInstanceCommand);
			CompleteShareCommand = new Command(CompleteShareSurveyInstance);
			ShareCommand = new Command(ShareSurveyInstance);
			DeleteCommand = new Command(DeleteSurveyInstance);
			UploadCommand = new Command(UploadSurveyInstance);

			// A question save refreshes scores, completion flags and bindings. A finished
			// synchronization also reloads the instance from its SQLite row.
			MessagingCenter.Subscribe<QuestionAnswerVMBase>(this, "QuestionAnswerVM:UpdateGroupsAfterSave", (sender) => { UpdatePage(); });
			MessagingCenter.Subscribe<SynchronizeRepository>(this, "SynchronizeRepository:UpdateInstanceIsUploaded", (sender) => { UpdateProperties(true); });
		}

		#endregion

		/// <summary>
		/// async void, so the caller does not wait for the background save or for the completion
		/// dialog.
		/// </summary>
		public override async void CleanupPage()
		{
			if (!_isNewInstance && !LocalSurveyStore.IsPreview)
			{
				SqlUoW.SurveyInstances.SetEditingStatus(LocalSurveyStore.LocalSurveyInstanceId, false);
				// A row still marked for sync is saved again on a background thread behind a
				// loading dialog before the page leaves.
				if (SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId)?.DoSync == true)
				{
					await Task.Run(() =>
					{
						NotificationService.DialogService.ShowLoading("Saving", "Please Wait", false);
						LocalSurveyStore.SaveSurveyInstance();
						NotificationService.DialogService.HideLoading();
					});
				}
			}
			// Offers completion on the way out when all requirements are met.
			// CompleteSurveyInstance is not awaited here, so the update messages and
			// unsubscription run as soon as it first yields.
			if (CompleteEnabled && !_isNewInstance && !LocalSurveyStore.SurveyInstanceHydrateDto.IsDeleted)
			{
				_cleanupCalled = true;
				CompleteSurveyInstance(false);
			}
			SendUpdateMessages();

			MessagingCenter.Unsubscribe<QuestionAnswerVMBase>(this, "QuestionAnswerVM:UpdateGroupsAfterSave");
			MessagingCenter.Unsubscribe<SynchronizeRepository>(this, "SynchronizeRepository:UpdateInstanceIsUploaded");
			base.CleanupPage();
		}

		public override void PageReactivated()
		{
			// Recomputed because a question page may have saved the instance meanwhile, giving it
			// an id.
			_isNewInstance = (LocalSurveyStore.LocalSurveyInstanceId == 0 && LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId == 0);
			UpdateProperties();
			base.PageReactivated();
		}

		private void UpdatePage()
		{
			if (ShowSurveyScore || ShowGroupScore)
			{
				UpdateScoresForSurveyAndGroups();
			}
			LocalSurveyStore.SetGroupCompletionFlag();
			UpdateProperties();
		}

		private void UpdateProperties(bool isUpdateGroup = false)
		{
			// Only the synchronization message passes true; the instance is then reloaded from the
			// JSON stored in the row's Data.
			if (isUpdateGroup)
			{
				try
				{
					SurveyInstance surveyInstance = SqlUoW.SurveyInstances.GetById<SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId);
					if (surveyInstance != null)
					{
						// Skipped while an upload is running; a null IsUploading counts as
						// uploading.
						if (!(surveyInstance?.IsUploading ?? true))
						{
							SurveyInstanceHydrateDTO surveyInstanceHydrateDTO = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstance?.Data);
							if (surveyInstanceHydrateDTO != null)
							{
								LocalSurveyStore.SurveyInstanceHydrateDto = surveyInstanceHydrateDTO;
								LocalSurveyStore.UpdateViewModelsAfterSave();
								LocalSurveyStore.SetGroupCompletionFlag();
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Failures are only logged; the notifications below are still raised.
					UoW.Logs.LogMessage(new LogDTO { Message = "Exception in UpdateProperties Method", Ex = ex });
				}
			}
			// SurveyScoreDisplayText is not in this list; UpdateScoresForSurveyAndGroups raises
			// its notification.
			NotifyPropertyChanged("CompleteEnabled");
			NotifyPropertyChanged("ShareEnabled");
			NotifyPropertyChanged("DeleteEnabled");
			NotifyPropertyChanged("StatusMessage");
			NotifyPropertyChanged("ShowUploadStatus");
			NotifyPropertyChanged("InstanceIsUploaded");
		    NotifyPropertyChanged("UploadStatusMessage");
		}

		private string GetStatusMessage()
		{
			var status = "";
			var message = "";
			if (LocalSurveyStore.IsPreview)
			{
				return "Previewing Survey";
			}
			// Builds text such as "Active (last modified <date> <time>)". A preview ignores the
			// instance and returns a fixed label.
			if (LocalSurveyStore.LocalSurveyInstanceId == 0 && LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId == 0)
			{
				status = "New";
			}
			else
			{
				status = (!LocalSurveyStore.SurveyInstanceHydrateDto.Completed.HasValue) ? "Active" : "Complete";
			}
			// A Modified left at DateTime.MinValue adds no suffix, so a brand-new instance reads
			// just "New".
			if (LocalSurveyStore.SurveyInstanceHydrateDto.Modified.DateTime != DateTime.MinValue)
			{
				var modifiedDate = DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(LocalSurveyStore.SurveyInstanceHydrateDto.Modified.UtcDateTime);
				message = " (last modified " + modifiedDate.ToString($"{DateTimeConverter.DateFormatConversion()} {DateTimeConverter.TimeFormatConversion()}") + ")";
			}
			return status + message;
		}

		private string GetUploadStatusMessage()
		{
		    if (!ShowUploadStatus)
		    {
		        return "";
            }
			var syncDate = SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId).SyncDate;
			// A SyncDate of MinValue means the row never synced, so no date is appended.
			var dateMessage = (syncDate == DateTimeOffset.MinValue) ? "" : DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(syncDate.UtcDateTime).ToString($"{DateTimeConverter.DateFormatConversion()} {DateTimeConverter.TimeFormatConversion()}");
            // Reading this property closes the upload loading dialog once the upload is done. The
            // sync message triggers that read through UpdateProperties.
            if (InstanceIsUploaded) NotificationService.DialogService.HideLoading();
            // Worked cases: uploaded gives "Survey Uploaded <date>"; never synced gives "Survey
            // Not Uploaded "; synced before but pending again gives "Survey Not Uploaded. Last
            // Upload <date>".
            return ((InstanceIsUploaded) ? "Survey Uploaded " : "Survey Not Uploaded" + ((syncDate != DateTimeOffset.MinValue) ? ". Last Upload " : " ")) + dateMessage;
		}

		private async Task OnQuestionGroupSelected(RootQuestionGroupItem selectedQuestionGroup)
		{
			// Runs on a background thread behind a loading dialog. Permissions are reloaded for
			// the master survey id, or the survey id when there is none, and the store's cached
			// permission is cleared so it is read afresh.
			await Task.Run(async () =>
			{
				NotificationService.DialogService.ShowLoading("Preparing Questions", "Please Wait", false);
				UoW.Surveys.LoadUserSurveyPermission(new List<int> { LocalSurveyStore.SurveyDto.MasterSurveyId ?? LocalSurveyStore.SurveyDto.SurveyId });
				LocalSurveyStore.SurveyPermission = null;
				ViewModelBase vm;
				// Single-question mode gets a one-question-at-a-time page; every other mode gets
				// the list page. Both receive the same store and the selected group id.
				if (LocalSurveyStore.SurveyDto.MobileDisplayModeTypeId == (int)MobileDisplayModeType.SingleQuestion)
				{
					vm = new QuestionAnswerPageVM(LocalSurveyStore, selectedQuestionGroup.QuestionGroupId, _updateAssessment);
				}
				else
				{
					vm = new QuestionAnswerListViewPageVM(LocalSurveyStore, selectedQuestionGroup.QuestionGroupId, _updateAssessment);
				}
				// Waits 250 ms before pushing the page.
				await Task.Delay(250);
				NavigationService.PushAsync(vm, $"Take Survey: " + _survey.Name);
			});
		}

		protected async void OnDetailedTapped()
		{
			var title = "Survey Instance Details";
			// Sections are separated by blank lines; score and condition sections are added only
			// when their visibility flags are on.
			var message = "Survey Name:\n\n" + LocalSurveyStore.SurveyDto.Name + "\n\nSurvey Status:\n\n" + StatusMessage;
			if (ShowSurveyScore)
			{
				message = message + "\n\nSurvey Score:\n\n" + SurveyScoreDisplayText;
			}
			if (ShowConditionCalculation)
			{
				message = message + "\n\nCalculated Condition:\n\n" + ConditionCalculationDisplayText;
			}
			NotificationService.DialogService.PresentOKAlert(title, message, "Ok");
		}

		private void CompleteSurveyInstanceCommand()
		{
			CompleteSurveyInstance();
		}

		/// <summary>
		/// Completion is awaited, so the share starts once its confirmation has been answered and
		/// the survey completed.
		/// </summary>
		private async void CompleteShareSurveyInstance()
		{
			await CompleteSurveyInstance();
			ShareSurveyInstance();
		}

		/// <summary>
		/// The flag decides whether the upload-in-progress dialog is shown when completion is
		/// blocked by a running upload; CleanupPage passes false so leaving the page stays silent.
		/// </summary>
		private async Task CompleteSurveyInstance(bool isUeingUploaded = true)
		{
			if (!CompleteEnabled) return;
			if (SqlUoW.SurveyInstances.GetById<TelviVo.SQLiteAccess.Tables.SurveyInstance>(LocalSurveyStore.LocalSurveyInstanceId)?.IsUploading == true)
			{
				if (isUeingUploaded)
				{
					NotificationService.DialogService.ShowLoading(_survey.Name, "Please wait, this Survey Instance is being uploaded.", true);
				}
				return;
			}
			var title = "Confirm Complete Survey";
			var message = "Are you sure you want to complete the survey?";
			if (_cleanupCalled)
			{
				title = "Complete Survey";
				message = "All required questions have been completed, would you like to complete the survey now?";
			}

			// A result of 0 (Cancel) stops here; 2 means "Yes & Share", which shares after
			// completing.
			int completeCode = await NotificationService.DialogService.Present3ButtonAlert(title, message, "Cancel", "Complete", "Yes & Share");
			if (completeCode == 0) return;
			var isCompleted = await Task.Run(() =>
			{
				NotificationService.DialogService.ShowLoading("Completing Survey Instance", "Please Wait", false);

				// A new instance is first saved with its default answers so there is a stored
				// instance to complete.
				if (_isNewInstance)
				{
					LocalSurveyStore.SaveAllDefaultAnswers();
					LocalSurveyStore.SaveSurveyInstance();
				}
				var res = LocalSurveyStore.CompleteSurveyInstance();
				// Cleared so the next share rebuilds its options from the new completion state.
				_shareConfig = null;
				if (res)
				{
					SendUpdateMessages();
				}
				NotificationService.DialogService.HideLoading();
				// After any attempt the instance is no longer treated as new, even if completion
				// failed.
				_isNewInstance = false;
				return res;
			});
			if (!isCompleted)
			{
				NotificationService.DialogService.PresentOKAlert("Complete Survey Failed", "An error occurred while completing the survey, please try again.", "Ok");
				return;
			}
			if (completeCode == 2)
			{
				SendUpdateMessages();
				ShareSurveyInstance();
			}
			// On a normal completion the page is popped. From CleanupPage the page is already
			// leaving, so no pop is made.
			if (!_cleanupCalled)
			{
				await NavigationService.PopAsync();
			}
			_cleanupCalled = false;
		}

		private void SendUpdateMessages()
		{
			// A deleted instance skips the list item and assessment updates, but the four refresh
			// messages below are always sent.
			if (!LocalSurveyStore.SurveyInstanceHydrateDto.IsDeleted)
			{
				MessagingCenter.Send(this, "QuestionGroupListVM:UpdateSurveyInstanceListItem", new MobileSurveyInstanceDTO()
				{
					LocalSurveyInstanceId = LocalSurveyStore.LocalSurveyInstanceId,
					SurveyInstanceId = LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId,
					ModuleContentId = LocalSurveyStore.SurveyInstanceHydrateDto.ModuleContentId,
					SurveyId = LocalSurveyStore.SurveyInstanceHydrateDto.SurveyId,
					CreatedByUserId = LocalSurveyStore.SurveyInstanceHydrateDto.CreatedByUserId,
					LastModifiedByUserId = LocalSurveyStore.SurveyInstanceHydrateDto.LastModifiedByUserId,
					CompletedByUserId = LocalSurveyStore.SurveyInstanceHydrateDto.CompletedByUserId,
					Created = LocalSurveyStore.SurveyInstanceHydrateDto.Created,
					Modified = LocalSurveyStore.SurveyInstanceHydrateDto.Modified,
					Completed = LocalSurveyStore.SurveyInstanceHydrateDto.Completed,
					HydratedSurveyInstance = LocalSurveyStore.SurveyInstanceHydrateDto
				});
				MessagingCenter.Send(this, "QuestionGroupListVM:UpdateAssessmentSurveyInstance", new MobileSurveyInstanceDTO()
				{
					SurveyId = LocalSurveyStore.SurveyDto.SurveyId,
					SurveyInstanceId = LocalSurveyStore.SurveyInstanceHydrateDto.SurveyInstanceId,
					ModuleContentId = LocalSurveyStore.SurveyInstanceHydrateDto.ModuleContentId,
					LocalSurveyInstanceId = LocalSurveyStore.LocalSurveyInstanceId,
				});
			}
			MessagingCenter.Send<QuestionGroupListVM, SurveyDTO>(this, "QuestionGroupListVM:UpdateSurveyTabSurveyListItem", _survey);
			MessagingCenter.Send(this, "QuestionGroupListVM:UpdateSurveyManagerListItem", LocalSurveyStore.LocalSurveyInstanceId);
			MessagingCenter.Send(this, "QuestionGroupListVM:RefreshCompleteAssessment");
			MessagingCenter.Send(this, "QuestionGroupListVM:RefreshCompleteShareAssessment");
		}


		private async void ShareSurveyInstance()
		{
			// Checked outside the try so this early return does not reach finally and clear the
			// flag another command still holds.
			if (_commandIsRunning) {
				return;
			}
			try
			{
				// Returns inside the try still run finally, which clears the flag and hides any
				// loading dialog.
				if (!ShareEnabled) return;
				_commandIsRunning = true;
				if (_shareConfig == null)
				{
					CreateShareConfig();
				}
				// A null result means the user cancelled the modal, so nothing is shared.
				var emailInstanceDto = await ModalService.GetEmailParametersFromModal(_shareConfig, "Share Survey", "Send", "Cancel");
				if (emailInstanceDto != null)
				{
					await Task.Run(() =>
					{
						NotificationService.DialogService.ShowLoading("Sharing Survey Instance", "Please Wait", false);
						LocalSurveyStore.ShareSurveyInstance(emailInstanceDto);
						NotificationService.DialogService.HideLoading();
						NotificationService.DialogService.PresentOKAlert("Share Complete", "The Survey has been shared.", "Ok");
					});
				}
				return;
			}
			catch (Exception ex)
			{
				Dictionary<string, string> properties = new Dictionary<string, string> {{ "Analytics Message", "Exception in QuestionGroupsListVM:ShareSurveyInstance."}};
				Crashes.TrackError(ex, properties);
				UoW.Logs.LogMessage(new LogDTO { Ex = ex, Message = "Exception in QuestionGroupsListVM:ShareSurveyInstance." });
				NotificationService.DialogService.PresentOKAlert("Share Survey Failed", "An error was encountered while opening the share survey page, please try again.", "Ok");
			}
			finally
			{
				_commandIsRunning = false;
				NotificationService.DialogService.HideLoading();
			}
		}

		private void CreateShareConfig()
		{
			// Reads only the first export settings entry. An option is shown when its include type
			// is Optional or Yes, and required when it is Yes. Scoring also needs scoring enabled
			// and at least one scoring display. Condition calculation also needs a completed
			// instance, calculation enabled, an include type other than No, and the first
			// permission allowing it.
			_shareConfig = new ShareInstanceConfig()
			{
				ShowIncludeImages = LocalSurveyStore.SurveyDto.ExportSettings[0].ImageIncludeTypeId == (int)IncludeType.Optional ||
									LocalSurveyStore.SurveyDto.ExportSettings[0].ImageIncludeTypeId == (int)IncludeType.Yes,
				RequireIncludeImages = LocalSurveyStore.SurveyDto.ExportSettings[0].ImageIncludeTypeId == (int)IncludeType.Yes,
				ShowIncludeScoring = (LocalSurveyStore.SurveyDto.ExportSettings[0].ScoringIncludeTypeId == (int)IncludeType.Optional ||
									LocalSurveyStore.SurveyDto.ExportSettings[0].ScoringIncludeTypeId == (int)IncludeType.Yes) &&
									LocalSurveyStore.SurveyDto.EnableScoring && (LocalSurveyStore.ShowScoringQuestion || LocalSurveyStore.ShowScoringQuestionGroup || LocalSurveyStore.ShowScoringSurvey),
				RequireIncludeScoring = LocalSurveyStore.SurveyDto.ExportSettings[0].ScoringIncludeTypeId == (int)IncludeType.Yes,
				ShowIncludeConditionCalculation = (LocalSurveyStore.SurveyInstanceHydrateDto.Completed.HasValue && LocalSurveyStore.SurveyDto.EnableScoring && LocalSurveyStore.SurveyDto.EnableConditionCalculation &&
									LocalSurveyStore.SurveyDto.ExportSettings[0].ConditionCalculationIncludeTypeId != (int)IncludeType.No &&
									(LocalSurveyStore.SurveyDto.SurveyPermissions.FirstOrDefault()?.ShowConditionCalculation ?? false)),
				IncludeConditionCalculation = LocalSurveyStore.SurveyDto.ExportSettings[0].ConditionCalculationIncludeTypeId == (int)IncludeType.Yes
			};
		}

		private async void UploadSurveyInstance()
		{
			if (_commandIsRunning)
			{
				return;
			}
			try
			{
				_commandIsRunning = true;
				// Stops with an alert when offline, before anything is saved.
				if (!UoW.Admins.ConnectedToNetwork())
				{
					NotificationService.DialogService.PresentOKAlert("Upload Failed - No Connection", "The device does not currently have an internet connection. Ensure that your device is connected to the internet, then try the upload again.", "Ok");
					return;
				}
				await Task.Run(() =>
				{
					NotificationService.DialogService.ShowLoading("Uploading Survey", "Please Wait", false);
					// Saves the instance through the store, then UpdatePage refreshes scores,
					// completion flags and bindings; finally hides the loading dialog.
					LocalSurveyStore.SaveSurveyInstance();
					UpdatePage();
				});
			}
			catch (Exception ex)
			{
				Dictionary<string, string> properties = new Dictionary<string, string> {{ "Analytics Message", "Exception in QuestionGroupListVM method UploadSurveyInstance."}};
				Crashes.TrackError(ex, properties);
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in QuestionGroupListVM method UploadSurveyInstance.", Ex = ex });
				NotificationService.DialogService.PresentOKAlert("Upload Failed", "An error was encountered while uploading the survey, please try uploading the survey again.", "Ok");
			}
			finally
			{
				_commandIsRunning = false;
				NotificationService.DialogService.HideLoading();
			}
		}

		private async void DeleteSurveyInstance()
		{
			if (_commandIsRunning)
			{
				return;
			}
			try
			{
				// Checked before the flag is taken, so a disabled delete just returns and finally
				// clears nothing that another command holds.
				if (!DeleteEnabled) return;
				_commandIsRunning = true;
				bool deleteChoice = await NotificationService.DialogService.PresentOKCancelAlert("Confirm Delete Survey", "Are you sure you want to delete this survey?", "Cancel", "Delete");
				if (deleteChoice)
				{
					// IsDeleted is set before the pop, so CleanupPage does not offer completion
					// and SendUpdateMessages skips the list item updates.
					LocalSurveyStore.SurveyInstanceHydrateDto.IsDeleted = true;
					LocalSurveyStore.DeleteSurveyInstance();
					await NavigationService.PopAsync();
				}
				return;
			}
			catch (Exception ex)
			{
				Dictionary<string, string> properties = new Dictionary<string, string> {{ "Analytics Message", "Exception in QuestionGroupListVM method DeleteSurveyInstance."}};
				Crashes.TrackError(ex, properties);
				UoW.Logs.LogMessage(new LogDTO { Message = "Exception in QuestionGroupListVM method DeleteSurveyInstance.", Ex = ex });
				NotificationService.DialogService.PresentOKAlert("Unable to Delete Survey", "A problem was encountered while deleting the survey, please try again.", "Ok");
			}
			finally
			{
				_commandIsRunning = false;
			}
		}

		/// <summary>
		/// Calls UpdateScoresForGroups on each root question group to recalculate the group scores.
		/// </summary>
		private void UpdateScoresForSurveyAndGroups()
		{
			foreach (RootQuestionGroupItem q in LocalSurveyStore.MasterQuestionGroupList)
			{
				q.UpdateScoresForGroups();
			}
			// Group scores are updated first, so the total text computed on the next read sums
			// fresh values.
			NotifyPropertyChanged("SurveyScoreDisplayText");
		}

	}
}
