/*
 * View model for the main page, which becomes the root after login; it adds no state or behaviour
 * to ViewModelBase.
 */
using TelviVo.DataAccess;
using TelviVo.DataModel.MobileEntities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Main page view model.
    /// </summary>
    public class MainPageViewModel : ViewModelBase
    {
        public MainPageViewModel()
        {

        }
    }
}
