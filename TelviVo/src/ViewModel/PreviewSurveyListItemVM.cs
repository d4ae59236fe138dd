using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.ViewModel.Stores;
using Xamarin.Forms;
using static TelviVo.Services.NotificationService;

namespace TelviVo.ViewModel
{
    public class PreviewSurveyListItemVM : ViewModelBase
    {
        public int MasterSurveyId { get; set; }
        public string SurveyName { get; set; }
        public SurveyDTO HydratedSurvey { get; set; }
        public ICommand PreviewSurveyCommand
        {
            get { return new Command(SurveySelected); }
        }

        private async void SurveySelected()
        {
            try
            {
                DialogService.ShowLoading("Preparing Survey for Preview", "Please wait...");

                await Task.Run(async () =>
                {
                    // fill survey if not filled
                    if (HydratedSurvey == null)
                    {
                        // load template
                        HydratedSurvey = await UoW.Surveys.GetHydratedSurvey(MasterSurveyId);

                        if (HydratedSurvey == null)
                        {
                            DialogService.PresentOKAlert("Preview Survey Error",
                                "Unable to load the selected survey for previewing. Ensure that you are connected to the internet then try previewing the survey again.",
                                "Ok");
                            return;
                        }
                    }

                    // push next vm
                    await NavigationService.PushAsync(new QuestionGroupListVM(new SurveyStore(new SurveyInstanceHydrateDTO() { ModuleContentId = -1, SurveyId = -1 }, HydratedSurvey, 0, isPreview: true)), $"Preview Survey - {HydratedSurvey.Name}");
                });
            }
            catch (Exception e)
            {
#if RELEASE
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    {"Analytics Message", $"Exception in PreviewSurveyListItem method SurveySelected."}
                });     
#endif
                UoW.Logs.LogMessage(new LogDTO { Ex = e, Message = $"Exception in PreviewSurveyListItem method SurveySelected." });
                DialogService.PresentOKAlert("Error", "An error was encountered while preparing to preview the survey, please try again.", "Ok");
            }
            finally
            {
                DialogService.HideLoading();
            }
        }
    }
}
