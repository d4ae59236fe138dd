/*
 * Builds the app settings menu as a bindable list of entries, each pairing a display name and
 * description with a command that opens the matching settings page. The list is built once in the
 * constructor and holds a single entry, which pushes a new LandingPageSettingsVM through
 * NavigationService when tapped.
 */
using TelviVo.Services;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class AppSettingsListVM : ViewModelBase
    {
        /// <summary>
        /// Raised around the navigation call so that a call arriving while it is set returns early
        /// instead of pushing a second page.
        /// </summary>
        bool _commandIsRunning { get; set; }
        ObservableCollection<AppSettingsListItem> _appSettings;
        public ObservableCollection<AppSettingsListItem> AppSettings
        {
            get { return _appSettings; }
            set
            {
                _appSettings = value;
                NotifyPropertyChanged(nameof(AppSettings));
            }
        }

        public AppSettingsListVM()
        {
            ObservableCollection<AppSettingsListItem> a = new ObservableCollection<AppSettingsListItem>();

            a.Add(new AppSettingsListItem()
            {
                SettingName = "GeoSpatial Inspection InSite™",
                SettingDescription = "Customize the Landing Page",
                SettingClickedCommand = new Command(GoToLandingPageSettings)
            });

            // The list is filled before it is assigned, so the bound view gets one
            // property-changed notification rather than one per item.
            AppSettings = a;
        }

        private void GoToLandingPageSettings()
        {
            if (_commandIsRunning) return;
            _commandIsRunning = true;

            NavigationService.PushAsync(new LandingPageSettingsVM(), null, false);

            _commandIsRunning = false;
        }
    }

    public class AppSettingsListItem
    {
        public string SettingName { get; set; }
        public string SettingDescription { get; set; }
        public System.Windows.Input.ICommand SettingClickedCommand { get; set; }
    }
}
