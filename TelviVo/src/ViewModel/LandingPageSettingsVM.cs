/*
 * Lets the user choose which landing-page cards are shown and how many rows the map and
 * recent-location cards list, saving each change straight into the user's stored Configuration.
 * The constructor loads that configuration into backing fields, wraps each of the user's modules
 * as a bookmark-card setting item, and derives the map card's title from the stored places-near-me
 * search. Any change, made here or reported by a bookmark item through MessagingCenter, sets a
 * flag. CleanupPage then unsubscribes and, only if the flag is set, broadcasts a message so the
 * landing page can rebuild.
 */
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class LandingPageSettingsVM : ViewModelBase
    {
        #region Properties

        ObservableCollection<IAppSetting> _settingsList;
        public ObservableCollection<IAppSetting> SettingsList
        {
            get { return _settingsList; }
            set
            {
                _settingsList = value;
                NotifyPropertyChanged(nameof(SettingsList));
            }
        }

        /// <summary>
        /// One configuration object, loaded in the constructor, is shared by every setter below;
        /// each change edits it in place and UpdateUserConfig writes the whole object back.
        /// </summary>
        Configuration _userConfig;

        #region Boolean values

        bool _displaySearchCard;
        public bool DisplaySearchCard
        {
            get { return _displaySearchCard; }
            set
            {
                if (_displaySearchCard == value) { return; }
                _displaySearchCard = value;

                // The stored flag is written and saved before the view is notified, and the
                // equality check above means setting an unchanged value causes no database write.
                _userConfig.SearchIsVisible = _displaySearchCard;
                UpdateUserConfig();

                NotifyPropertyChanged(nameof(DisplaySearchCard));
            }
        }

        public string MapCardTitle { get; set; }
        public string RecentLocationsCardTitle { get; set; }

        bool _displayMapCard;
        public bool DisplayMapCard
        {
            get { return _displayMapCard; }
            set
            {
                if (_displayMapCard == value) { return; }
                _displayMapCard = value;

                _userConfig.MapIsVisible = _displayMapCard;
                UpdateUserConfig();

                NotifyPropertyChanged(nameof(DisplayMapCard));
            }
        }

        bool _displayRecentLocationCard;
        public bool DisplayRecentLocationCard
        {
            get { return _displayRecentLocationCard; }
            set
            {
                if (_displayRecentLocationCard == value) { return; }
                _displayRecentLocationCard = value;

                _userConfig.RecentLocationIsVisible = _displayRecentLocationCard;
                UpdateUserConfig();

                NotifyPropertyChanged(nameof(DisplayRecentLocationCard));
            }
        }
        #endregion

        #region Row counts

        int _mapCardRowCount;
        public int MapCardRowCount
        {
            get { return _mapCardRowCount; }
            set
            {
                if (_mapCardRowCount == value) { return; }
                _mapCardRowCount = value;

                _userConfig.MapDisplayRows = _mapCardRowCount;
                UpdateUserConfig();
            }
        }

        /// <summary>
        /// This field only remembers the last string received for the change check; the getter
        /// always formats the integer, so the view reads back the stored row count.
        /// </summary>
        string _mapCardRowCountString;
        public string MapCardRowCountString
        {
            get { return _mapCardRowCount.ToString(); }
            set
            {
                if (_mapCardRowCountString == value) { return; }
                _mapCardRowCountString = value;

                // Parsing goes through the integer setter, which saves the value to the
                // configuration; only this string property raises a change notification for the
                // row count.
                MapCardRowCount = int.Parse(_mapCardRowCountString);

                NotifyPropertyChanged(nameof(MapCardRowCountString));
            }
        }

        int _recentLocationCardRowCount;
        public int RecentLocationCardRowCount
        {
            get { return _recentLocationCardRowCount; }
            set
            {
                if (_recentLocationCardRowCount == value) { return; }
                _recentLocationCardRowCount = value;

                _userConfig.RecentLocationRows = _recentLocationCardRowCount;
                UpdateUserConfig();
            }
        }

        string _recentLocationCardRowCountString;
        public string RecentLocationCardRowCountString
        {
            get { return _recentLocationCardRowCount.ToString(); }
            set
            {
                if (_recentLocationCardRowCountString == value) { return; }
                _recentLocationCardRowCountString = value;

                RecentLocationCardRowCount = int.Parse(_recentLocationCardRowCountString);

                NotifyPropertyChanged(nameof(RecentLocationCardRowCountString));
            }
        }

        public ObservableCollection<string> RowCountValues
        {
            get
            {
                // The choices offered for both row-count settings, one through ten, as strings to
                // match the string row-count properties.
                return new ObservableCollection<string> { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", };
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Set by any saved setting change or any bookmark-card change message, and read once in
        /// CleanupPage to decide whether the landing page must be told to refresh.
        /// </summary>
        bool ConfigurationWasUpdated;

        #region Constructors
        public LandingPageSettingsVM()
        {
            _userConfig = SqlUoW.Configurations.GetConfigurationForUser();

            // Backing fields are filled directly instead of through the setters, so loading the
            // page neither writes the configuration back nor marks it as changed.
            _displaySearchCard = _userConfig.SearchIsVisible;
            _displayMapCard = _userConfig.MapIsVisible;
            _displayRecentLocationCard = _userConfig.RecentLocationIsVisible;

            _mapCardRowCount = _userConfig.MapDisplayRows;
            _recentLocationCardRowCount = _userConfig.RecentLocationRows;

            SettingsList = new ObservableCollection<IAppSetting>();

            // Each of the user's modules becomes its own bookmark-card setting item in
            // SettingsList.
            List<Module> mods = SqlUoW.Modules.GetAllForUser();
            foreach (Module m in mods)
            {
                SettingsList.Add(new BookmarkCardSettingListItem(m));
            }

            MapCardTitle = "Display Places Near Me";
            RecentLocationsCardTitle = "Display Recent Locations";

            ModuleContentSearchRequest req = SqlUoW.Reports.GetPlacesNearMeRequest();

            if (req != null && req.Filter != null)
            {
                if (req.Filter.ModuleId.HasValue)
                {
                    string modName = SqlUoW.Modules.GetModuleName(req.Filter.ModuleId.Value);

                    // For example, if the stored request filters on a module named Hydrants, the
                    // title becomes "Display Hydrants Near Me"; a blank name gives "Display Places
                    // Near Me", and with no module id the default title set above stays.
                    MapCardTitle = "Display " + (string.IsNullOrWhiteSpace(modName) ? "Places" : modName) + " Near Me";
                }
            }

            // Changes made inside the bookmark setting items are saved by those items, so this
            // page only records that something changed.
            MessagingCenter.Subscribe<BookmarkCardSettingListItem>(this, "BookmarkConfig:BookmarkCardConfigurationChanged", (sender) =>
            {
                ConfigurationWasUpdated = true;
            });
        }
        #endregion

        #region Functions and Commands

        void UpdateUserConfig()
        {
            // The entire configuration row is updated on every individual toggle or row-count
            // change.
            SqlUoW.Configurations.Update(_userConfig);
            ConfigurationWasUpdated = true;
        }

        #endregion

        public override void CleanupPage()
        {
            base.CleanupPage();

            // Unsubscribing first stops further bookmark messages from reaching this page once it
            // is being torn down.
            MessagingCenter.Unsubscribe<BookmarkCardSettingListItem>(this, "BookmarkConfig:BookmarkCardConfigurationChanged");

            // Broadcasting only when something changed avoids rebuilding the landing page after
            // the user leaves the settings without edits.
            if (ConfigurationWasUpdated)
            {
                MessagingCenter.Send(this, "AppConfig:UpdateLandingPageAfterConfigurationChange");
            }
        }
    }
}
