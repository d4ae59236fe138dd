/*
 * Base view model that supplies lazily created data access units and raises PropertyChanged
 * according to a switchable state. NotifyPropertyChanged sends each name to
 * InvokeNotifyPropertyChanged. That method raises the event at once when Active, queues it on
 * NotificationSpooler when Spooling, and drops it when Inactive. Switching back to Active unwinds
 * the queue before the state change itself is announced.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TelviVo.DataAccess.UoW;
using TelviVo.Services;
using TelviVo.ViewModel.Interfaces;
using TelviVo.ViewModelFramework.Enums;
using TelviVo.ViewModelFramework.Spooling;

namespace TelviVo.ViewModel
{
    public class ViewModelBase : NotificationService, IViewModelBase, INotifyPropertyChanged
    {
        #region Fields

        #region Private

        private UoW _uow;
        private TelviVo.SQLiteAccess.UoW.UoW _sqlUoW;
        private bool _isPageLoading;

        #endregion

        #region Properties

        public UoW UoW
        {
            // Created on first read; every later read returns the same instance.
            get => _uow ?? (_uow = new UoW());
        }

        public TelviVo.SQLiteAccess.UoW.UoW SqlUoW
        {
            // Same lazy pattern for the SQLite unit of work, kept separate from the unit above.
            get => _sqlUoW ?? (_sqlUoW = new TelviVo.SQLiteAccess.UoW.UoW());
        }

        public bool IsPageLoading
        {
            get => _isPageLoading;
            set
            {
                _isPageLoading = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsModalCall { get; set; }

        #endregion

        #endregion Fields

        #region Methods

        #region Public

        /// <summary>
        /// Both hooks always run, InitializeAsyncronousTasks before Loaded, even when the first
        /// returns false; the result is true only when both return true.
        /// </summary>
        public bool Initialize()
        {
            IsModalCall = false;
            IsPageLoading = true;

            var _asynchronousSuccessfulLoad = InitializeAsyncronousTasks();
            var _synchronousSuccessfulLoad = Loaded();

            return _synchronousSuccessfulLoad && _asynchronousSuccessfulLoad;
        }

        /// <summary>
        /// The default reports success; derived views override it with their synchronous load.
        /// </summary>
        protected virtual bool Loaded()
        {
            return true;
        }

        protected virtual bool InitializeAsyncronousTasks()
        {
            return true;
        }

        public virtual void CleanupPage() { }

        public virtual void PageReactivated() { }

        #endregion

        #endregion

        #region Props and Methods

        #region Fields

        #region Private

        #region NotifyPropertyChanged Infrastructure

        /// <summary>
        /// Starts Active, so notifications fire immediately until something changes the state.
        /// </summary>
        private NotificationPropertyChangedStateEnum _notificationPropertyChangedState =
            NotificationPropertyChangedStateEnum.Active;
        #endregion NotifyPropertyChanged Infrastructure
        #endregion Private

        #region Public

        #region NotifiyPropertyChanged Infrastructure
        /// <summary>
        /// Public queue of notifications held while the state is Spooling.
        /// </summary>
        public NotifyPropertyChangedSpooler NotificationSpooler = new NotifyPropertyChangedSpooler();
        #endregion NotifyPropertyChanged Infrastructure

        #endregion Public

        #endregion Fields

        #region Properties

        #region Public

        #region NotifyPropertyChanged Infrastructure

        public NotificationPropertyChangedStateEnum NotificationPropertyChangedState
        {
            get { return _notificationPropertyChangedState; }
            set
            {
                _notificationPropertyChangedState = value;

                // Unwinds only when the new state is Active and items are queued. The state change
                // itself then goes through the normal path, so it is dropped while Inactive and
                // queued while Spooling.
                if (_notificationPropertyChangedState ==
                    NotificationPropertyChangedStateEnum.Active && !NotificationSpooler.IsEmpty)
                {
                    NotificationSpooler.Unwind();
                }
                NotifyPropertyChanged();
            }
        }
        #endregion NotifyPropertyChanged Infrastructure



        #endregion

        #endregion Properties

        #region Methods

        #region NotifyPropertyChanged Infrastructure

        #region Public

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so property setters can call this
        /// with no argument.
        /// </summary>
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            InvokeNotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises each name in array order, each one routed by the current state.
        /// </summary>
        public virtual void NotifyPropertyChanged(params string[] properties)
        {
            foreach (var _property in properties.AsEnumerable())
            {
                InvokeNotifyPropertyChanged(_property);
            }
        }

        #endregion Public

        #region Proteced

        protected void InvokeNotifyPropertyChanged(string propertyName)
        {
            switch (NotificationPropertyChangedState)
            {
                case NotificationPropertyChangedStateEnum.Active:
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    break;

                case NotificationPropertyChangedStateEnum.Spooling:
                    // The spooler is given the sender as well as the name.
                    NotificationSpooler.Enqueue(this, propertyName);
                    break;

                // Inactive discards the name; nothing is kept for later replay.
                case NotificationPropertyChangedStateEnum.Inactive:
                    break;
            }
        }

        #endregion Protected

        #endregion NotifyPropertyChanged Infrastructure

        #endregion Methods

        #endregion Props and Methods
    }

}
