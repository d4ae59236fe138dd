/*
 * Wraps a stored Module row as a bindable setting entry that controls whether the module's
 * favorites card is shown and how many rows it shows. The setters write each change into the
 * Module, save it through SqlUoW.Modules.Update and send a MessagingCenter message so listeners
 * can refresh. The row count shown in the UI is one less than the stored FavoriteDisplayRowCount:
 * the constructor subtracts one and the setter adds it back.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel;
using TelviVo.ViewModel.Interfaces;
using Xamarin.Forms;

namespace TelviVo.Model
{
    public class BookmarkCardSettingListItem : ViewModelBase, IAppSetting
    {
        private string _settingName;
        private int _displayedRowCount;
        private string _displayCountString;
        private bool _isDisplayed;
        private Module _module;

        public string SettingName
        {
            get => _settingName;
            set
            {
                _settingName = value;
                NotifyPropertyChanged(nameof(SettingName));
            }
        }

        public int DisplayedRowCount {
            get => _displayedRowCount;
            set
            {
                if (_displayedRowCount == value)
                    return;

                _displayedRowCount = value;
                // The stored count is one more than the displayed count, so a displayed value of 3
                // is saved as 4.
                _module.FavoriteDisplayRowCount = _displayedRowCount+1;
                UpdateModuleConfig();
                NotifyPropertyChanged(nameof(DisplayedRowCount));
            }
        }

        public string DisplayCountString
        {
            // Returns the current count rather than the last accepted text, so after rejected
            // input the binding shows the previous number again.
            get => _displayedRowCount.ToString();
            set
            {
                // Ignores unchanged, non-numeric or negative text; for example, "abc" and "-2"
                // leave the count as it was.
                if (_displayCountString == value || !int.TryParse(value, out var count) || count < 0)
                    return;
                _displayCountString = value;
                DisplayedRowCount = int.Parse(_displayCountString);
                NotifyPropertyChanged(nameof(DisplayCountString));
            }
        }

        public bool IsDisplayed
        {
            get => _isDisplayed;
            set
            {
                if (_isDisplayed == value)
                    return;

                _isDisplayed = value;
                _module.IsFavoriteDisplayed = _isDisplayed;
                UpdateModuleConfig();
                NotifyPropertyChanged(nameof(IsDisplayed));
            }
        }

        public BookmarkCardSettingListItem(Module module)
        {
            _module = module;
            // Module.Data holds JSON; if it has no module or name, the title becomes "Display My "
            // followed by nothing.
            var moduleHydratedDto = Newtonsoft.Json.JsonConvert.DeserializeObject<ModuleHydratedDTO>(_module.Data);
            SettingName = "Display My " + moduleHydratedDto?.Module?.Name;
            // Assigns the backing fields directly so that construction neither saves the module
            // nor sends the change message.
            _isDisplayed = _module.IsFavoriteDisplayed;
            _displayedRowCount = _module.FavoriteDisplayRowCount - 1;
        }

        private void UpdateModuleConfig()
        {
            SqlUoW.Modules.Update(_module);
            MessagingCenter.Send(this, "BookmarkConfig:BookmarkCardConfigurationChanged");
        }
    }
}
