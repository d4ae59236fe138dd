/*
 * The shared base for card view models. It holds bindable visibility, loading, title, message and
 * content flags, and each setter raises a change notification. It reads the current user's
 * configuration from SQLite on demand. It also exposes a settings-navigation command whose handler
 * ignores taps while a push is still in progress.
 */
using System.Windows.Input;
using TelviVo.DataModel.Enum;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public abstract class CardBase : ViewModelBase
    {
        public CardType CardType { get; set; }

        /// <summary>
        /// Set while a command awaits navigation. OpenAppSettings checks it first, so a second tap
        /// before the push completes does nothing. It is protected, so derived cards can read and
        /// set the same flag.
        /// </summary>
        protected bool _commandIsRunning = false;

        private bool _cardIsVisible;
        public bool CardIsVisible
        {
            get => _cardIsVisible;
            set
            {
                _cardIsVisible = value;
                NotifyPropertyChanged(nameof(CardIsVisible));
            }
        }

        private bool _cardIsLoading;
        public bool CardIsLoading
        {
            get => _cardIsLoading;
            set
            {
                _cardIsLoading = value;
                NotifyPropertyChanged(nameof(CardIsLoading));
            }
        }

        protected string _cardTitle;
        public string CardTitle
        {
            get => _cardTitle;
            set
            {
                _cardTitle = value;
                NotifyPropertyChanged(nameof(CardTitle));
            }
        }

        private string _cardMessage;
        public string CardMessage
        {
            get => _cardMessage;
            set
            {
                _cardMessage = value;
                NotifyPropertyChanged(nameof(CardMessage));
            }
        }

        private bool _showCardContent = false;
        public bool ShowCardContent
        {
            get => _showCardContent;
            set
            {
                _showCardContent = value;
                NotifyPropertyChanged(nameof(ShowCardContent));
            }
        }

        /// <summary>
        /// Runs the configuration query on every read instead of caching the row, so each binding
        /// read gets what the table holds at that moment.
        /// </summary>
        public TelviVo.SQLiteAccess.Tables.Configuration UserConfig => SqlUoW.Configurations.GetConfigurationForUser();

        /// <summary>
        /// A virtual no-op that callers can invoke on any card. A card that needs to reload must
        /// override it. fullRefresh defaults to false.
        /// </summary>
        public virtual void RefreshCard(bool fullRefresh = false)
        {
        }

        /// <summary>
        /// Builds a new Command each time the property is read. The re-entry guard lives in the
        /// shared field, not in the command.
        /// </summary>
        public ICommand GoToSettingsCommand => new Command(OpenAppSettings);
        private async void OpenAppSettings()
        {
            if (!_commandIsRunning)
            {
                // The flag is cleared only after the settings page push has been awaited, so taps
                // during the transition are dropped.
                _commandIsRunning = true;
                await TelviVo.Services.NavigationService.PushAsync(new LandingPageSettingsVM(), null, false);
                _commandIsRunning = false;
            }

        }
    }
}
