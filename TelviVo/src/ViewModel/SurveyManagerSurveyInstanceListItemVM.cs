/*
 * Presents one survey instance in the survey manager list and carries the row's open, delete and
 * upload actions. Display text is computed on read from the current SurveyInstanceInfoDTO, which
 * UpdateSurveyInstanceInfo replaces by re-reading the local store. The constructor subscribes to a
 * repository message that triggers that refresh, hides the loading dialog and clears the uploading
 * flag; CleanupPage removes the subscription. A successful delete is announced with a message that
 * the survey manager page handles by removing this row. Opening builds a QuestionGroupListVM on a
 * worker thread and pushes it.
 */
using Microsoft.AppCenter.Crashes;
using Unity;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.ViewModel.Stores;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class SurveyManagerSurveyInstanceListItemVM : ViewModelBase
    {
        private SurveyInstanceInfoDTO _surveyInstanceInfoDto;

        public SurveyInstanceInfoDTO SurveyInstanceInfoDto
        {
            get
            {
                return _surveyInstanceInfoDto;
            }

            set
            {
                // Also raises notifications for the dependent date and name text.
                // SurveyInstanceStatusMessage and the Instance flags are raised by
                // UpdateSurveyInstanceInfo instead.
                _surveyInstanceInfoDto = value;
                NotifyPropertyChanged(nameof(SurveyInstanceInfoDto));
                NotifyPropertyChanged(nameof(LastModifiedBy));
                NotifyPropertyChanged(nameof(LastModifiedDate));
                NotifyPropertyChanged("LastUploadDate");
            }
        }

        public string LastModifiedBy
        {
            get
            {
                return SurveyInstanceInfoDto?.LastModifiedByUserName ?? "Uknown";
            }
        }

        public string LastModifiedDate
        {
            get
            {
                // DateTimeOffset.MinValue is treated as no date. Otherwise the UTC value goes
                // through the platform's IDateTimeLocalization service and is formatted with the
                // app's date pattern and time pattern joined by one space.
                if (SurveyInstanceInfoDto == null || SurveyInstanceInfoDto.Modified == DateTimeOffset.MinValue)
                {
                    return "Unknown";
                }
                else
                {
                    return
                        Xamarin.Forms.DependencyService.Get<TelviVo.DataAccess.Interfaces.IDateTimeLocalization>().GetLocalizedDateTime(SurveyInstanceInfoDto.Modified.UtcDateTime)
                            .ToString(DateTimeConverter.DateFormatConversion() + " " + DateTimeConverter.TimeFormatConversion());
                }
            }
        }

        public string SurveyInstanceStatusMessage
        {
            get
            {
                // Empty when there is no DTO or the last upload is MinValue. The ?. makes the null
                // comparison true when the DTO itself is null.
                string lastUploadedDateMessage =
                    SurveyInstanceInfoDto?.LastUpload == null ||
                    SurveyInstanceInfoDto.LastUpload == DateTimeOffset.MinValue ?
                    "" :
                    Xamarin.Forms.DependencyService.Get<TelviVo.DataAccess.Interfaces.IDateTimeLocalization>().GetLocalizedDateTime(SurveyInstanceInfoDto.LastUpload.UtcDateTime)
                            .ToString(DateTimeConverter.DateFormatConversion() + " " + DateTimeConverter.TimeFormatConversion());

                // Example texts: uploaded with a date gives "Survey Uploaded on <date>"; not
                // uploaded but uploaded before gives "Survey Not Uploaded. Last Uploaded on
                // <date>"; never uploaded gives "Survey Not Uploaded".
                if (SurveyInstanceInfoDto != null && SurveyInstanceInfoDto.IsUploaded)
                {
                    return $"Survey Uploaded{(!String.IsNullOrEmpty(lastUploadedDateMessage) ? $" on {lastUploadedDateMessage}" : "")}";
                }
                else
                {
                    return $"Survey Not Uploaded{(!String.IsNullOrWhiteSpace(lastUploadedDateMessage) ? $". Last Uploaded on {lastUploadedDateMessage}" : "")}";
                }
            }
        }

        public bool InstanceIsActive
        {
            get
            {
                // Unlike the text properties, these flags read the DTO without a null check, so a
                // DTO must already be set.
                return SurveyInstanceInfoDto.IsActive;
            }
        }

        public bool InstanceIsUploaded
        {
            get
            {
                return SurveyInstanceInfoDto.IsUploaded;
            }
        }

        public bool InstanceCanUpload
        {
            get
            {
                // Also needs a network connection. The check runs only when the property is read,
                // which UpdateSurveyInstanceInfo prompts by raising its notification.
                return !SurveyInstanceInfoDto.IsUploaded && UoW.Admins.ConnectedToNetwork();
            }
        }

        public int ModuleContentId
        {
            get;
            set;
        }

        public ICommand SurveyInstanceTappedCommand
        {
            get
            {
                // Each read returns a new Command wrapping the same method.
                return new Command(NavigateToSurveyInstance);
            }
        }

        public ICommand DeleteSurveyInstanceTappedCommand
        {
            get
            {
                return new Command(DeleteSurveyInstanceFromDevice);
            }
        }

        public ICommand UploadSurveyInstanceTappedCommand
        {
            get
            {
                return new Command(UploadSurveyInstance);
            }
        }

        /// <summary>
        /// Starts from the DTO's IsUploading value and is set false when the repository message
        /// arrives. While true, the upload command only shows an alert.
        /// </summary>
        private bool isUploading { get; set; }

        public override void CleanupPage()
        {
            // Matches the subscription made in the constructor, so the row stops reacting to
            // repository messages once its page is cleaned up.
            MessagingCenter.Unsubscribe<DataAccess.Repository.SurveyInstanceRepository>(this, "SurveyInstanceRepository:UpdateSurveyInstanceInfo");
            base.CleanupPage();
        }

        public SurveyManagerSurveyInstanceListItemVM(SurveyInstanceInfoDTO surveyInstanceInfo, int moduleContentId)
        {
            // The subscription is not filtered by instance. Every live row refreshes itself from
            // the local store whenever any SurveyInstanceRepository sends this message.
            MessagingCenter.Subscribe<DataAccess.Repository.SurveyInstanceRepository>(this, "SurveyInstanceRepository:UpdateSurveyInstanceInfo", (sender) =>
            {
                UpdateSurveyInstanceInfo();
                NotificationService.DialogService.HideLoading();
                isUploading = false;
            });

            SurveyInstanceInfoDto = surveyInstanceInfo;
            // Seeded from the same DTO, so a row created while its instance is uploading rejects
            // another upload tap.
            isUploading = surveyInstanceInfo.IsUploading;
            ModuleContentId = moduleContentId;
        }

        public void UpdateSurveyInstanceInfo()
        {
            // Looks the instance up again by its local id. When nothing is found, the old DTO and
            // its displayed values are kept.
            SurveyInstanceInfoDTO surveyInstanceInfo = SqlUoW.SurveyInstances.GetSurveyInstanceInfo(SurveyInstanceInfoDto.LocalSurveyInstanceId);
            if (surveyInstanceInfo != null)
            {
                SurveyInstanceInfoDto = surveyInstanceInfo;
                // These properties are computed from the DTO but not raised by its setter, so they
                // are raised here.
                NotifyPropertyChanged(nameof(InstanceIsActive));
                NotifyPropertyChanged(nameof(InstanceIsUploaded));
                NotifyPropertyChanged(nameof(InstanceCanUpload));
                NotifyPropertyChanged(nameof(LastModifiedDate));
                NotifyPropertyChanged(nameof(SurveyInstanceStatusMessage));
            }
        }

        private async void NavigateToSurveyInstance()
        {
            try
            {
                // The finally block hides this dialog on every path, including when no view model
                // comes back and nothing is pushed.
                NotificationService.DialogService.ShowLoading("Preparing Survey", "Please wait...", false);

                QuestionGroupListVM questionGroupListVM = await GetQuestionGroupListVM();
                // Null means the survey definition or the local instance could not be loaded. The
                // dialog then just closes, with no message.
                if (questionGroupListVM != null)
                {
                    await NavigationService.PushAsync(questionGroupListVM, title: "Take Survey: " + SurveyInstanceInfoDto.SurveyName);
                }
            }
            catch (Exception ex)
            {
                //Track with AppCenter and display message to user
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // Errors are reported three ways: to App Center with a tag naming the method, to
                // the app log, and to the user as an alert.
                dict.Add("Analytics Message", "Exception in SurveyManagerListItem method NavigateToSurveyInstance.");
                Crashes.TrackError(ex, dict);
                UoW.Logs.LogMessage(new TelviVo.DataModel.TransferObjects.LogDTO() { Message = "Exception in SurveyManagerListItem method NavigateToSurveyInstance.", Ex = ex });
                NotificationService.DialogService.PresentOKAlert("View Survey", "A problem was encountered while preparing the survey, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        private async void DeleteSurveyInstanceFromDevice()
        {
            try
            {
                // Nothing happens unless the confirmation alert returns true.
                if (await NotificationService.DialogService.PresentOKCancelAlert("Delete Survey from Device?", "This survey will be removed from your device and any unsaved changes will be lost.", "Cancel", "Delete"))
                {
                    NotificationService.DialogService.ShowLoading("Deleting Survey", "Please Wait", false);

                    bool didDeleteInstance = false;
                    // Waits half a second after the loading dialog appears, then runs the local
                    // removal on a worker thread. The flag is written inside the lambda and read
                    // only after the await.
                    await Task.Delay(500);
                    await Task.Run(() =>
                    {
                        didDeleteInstance = SqlUoW.SurveyInstances.RemoveSurveyInstanceForSurveyManager(SurveyInstanceInfoDto.LocalSurveyInstanceId);
                    });

                    if (didDeleteInstance)
                    {
                        // Sent only when the removal reports success; SurveyManagerVM then takes
                        // this row out of its group. A false result closes the dialog with no
                        // message.
                        MessagingCenter.Send(this, "SurveyManagerSurveyInstanceListItemVM:UpdateListAfterInstanceDeleted");
                    }
                }
            }
            catch (Exception ex)
            {
                //Track with AppCenter and display message to user
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("Analytics Message", "Exception in SurveyManagerListItem method DeleteSurveyInstanceFromDevice");
                Crashes.TrackError(ex, dict);
                UoW.Logs.LogMessage(new TelviVo.DataModel.TransferObjects.LogDTO() { Message = "Exception in SurveyManagerListItem method DeleteSurveyInstanceFromDevice.", Ex = ex });
                NotificationService.DialogService.PresentOKAlert("Delete Survey", "A problem was encountered while deleting the survey, please try again.", "Ok");
            }
            finally
            {
                NotificationService.DialogService.HideLoading();
            }
        }

        private async void UploadSurveyInstance()
        {
            try
            {
                // A tap while an upload is known to be running only shows an alert.
                if (isUploading)
                {
                    NotificationService.DialogService.PresentOKAlert("Upload Survey", "Survey Instance is being uploaded.", "Ok");
                }
                else
                {
                    NotificationService.DialogService.ShowLoading("Uploading Survey", "Please Wait", false);

                    SurveyInstanceHydrateDTO result = null;
                    await Task.Run(async () =>
                    {
                        // Images for the instance are uploaded before the instance itself is saved
                        // to the server.
                        UoW.Images.UploadImagesForSurveyInstance(SurveyInstanceInfoDto.LocalSurveyInstanceId, null);
                        result = await UoW.SurveyInstances.SaveSurveyInstanceToServer(SurveyInstanceInfoDto.LocalSurveyInstanceId, null);
                        if (result == null)
                        {
                            // A null save result is turned into an exception, so it reaches the
                            // catch block and the user sees the failure alert.
                            throw new Exception();
                        }

                        // This runs inside the background task, so the refresh is posted to the
                        // UI thread to raise its change notifications there.
                        Device.BeginInvokeOnMainThread(() => UpdateSurveyInstanceInfo());
                    });
                }
            }
            catch (Exception ex)
            {
                //Track with AppCenter and display message to user
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("Analytics Message", "Exception in SurveyManagerListItem method UploadSurveyInstance.");
                Crashes.TrackError(ex, dict);
                UoW.Logs.LogMessage(new TelviVo.DataModel.TransferObjects.LogDTO() { Message = "Exception in SurveyManagerListItem method UploadSurveyInstance.", Ex = ex });
                NotificationService.DialogService.PresentOKAlert("Upload Survey", "A problem was encountered while uploading the survey, please try again.", "Ok");
            }
            finally
            {
                // The loading dialog is hidden here as well as by the repository message handler,
                // so whichever runs first closes it.
                NotificationService.DialogService.HideLoading();
            }
        }

        private async Task<QuestionGroupListVM> GetQuestionGroupListVM()
        {
            QuestionGroupListVM vm = null;
            // All loading runs on a worker thread. vm is assigned inside the lambda and stays null
            // unless both the survey definition and the local instance were found.
            await Task.Run(async () =>
            {
                SurveyInstanceHydrateDTO lastCompletedInstance = null;
                SurveyDTO hydratedSurvey = await UoW.Surveys.GetHydratedSurvey(SurveyInstanceInfoDto.SurveyId);
                SurveyInstanceHydrateDTO hydratedSurveyInstance = SqlUoW.SurveyInstances.GetHydratedSurveyInstance(SurveyInstanceInfoDto.LocalSurveyInstanceId);
                if (hydratedSurvey != null && hydratedSurveyInstance != null)
                {
                    // Only active instances get the last completed instance, looked up by survey
                    // id and this row's ModuleContentId; inactive ones pass null to the store.
                    if (SurveyInstanceInfoDto.IsActive)
                    {
                        lastCompletedInstance = await UoW.SurveyInstances.GetLastCompletedSurveyInstance(hydratedSurvey.SurveyId, ModuleContentId);
                    }
                    var store = new SurveyStore(hydratedSurveyInstance, hydratedSurvey, SurveyInstanceInfoDto.LocalSurveyInstanceId, lastCompletedInstance, false, false, 0, 0, true);
                    vm = new QuestionGroupListVM(store, false);
                }
            });
            return vm;
        }
    }
}
