/*
 * Lets a modal hand a result of type T back to whoever opened it through a TaskCompletionSource.
 * The caller calls GetResult and awaits the task; cancelling, or cleaning up a modal that was not
 * closed cleanly, completes it with default(T). AcceptModal does nothing here, so a subclass must
 * override it and complete _taskCompletionSource itself to return a real value.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class ModalViewModelBase<T> : ViewModelBase
    {
        #region Fields

        protected TaskCompletionSource<T> _taskCompletionSource;
        private string _modalTitle;
        private string _modalEmptyStateMessage;
        private string _cancelModalButtonText;
        private string _acceptModalButtonText;
        private bool _showEmptyState;

        #endregion Fields

        #region Properties

        public string ModalTitle { get { return _modalTitle; } set { _modalTitle = value; NotifyPropertyChanged("ModalTitle"); } }
        public string ModalEmptyStateMessage { get { return _modalEmptyStateMessage; } set { _modalEmptyStateMessage = value; NotifyPropertyChanged("ModalEmptyStateMessage"); } }
        public string CancelModalButtonText { get { return _cancelModalButtonText; } set { _cancelModalButtonText = value; NotifyPropertyChanged("CancelModalButtonText"); } }
        public string AcceptModalButtonText { get { return _acceptModalButtonText; } set { _acceptModalButtonText = value; NotifyPropertyChanged("AcceptModalButtonText"); } }

        public bool ShowEmptyState { get { return _showEmptyState; } set { _showEmptyState = value; NotifyPropertyChanged("ShowEmptyState"); } }

        public bool ModalClosedCleanly { get; set; }

        #region Commands

        public ICommand CancelModalButtonCommand { get { return new Command(CancelModal); } }
        public ICommand AcceptModalButtonCommand { get { return new Command(AcceptModal); } }

        #endregion Commands
        #endregion Properties
        #region Class Methods

        #region Get Result
        public Task<T> GetResult()
        {
            // Each call replaces the pending source, so only the task from the latest call is
            // completed by a later close.
            _taskCompletionSource = new TaskCompletionSource<T>();
            return _taskCompletionSource.Task;
        }
        #endregion Get Result

        public virtual void AcceptModal()
        {
        }

        public virtual void CancelModal()
        {
            CloseModalAndReturnDefaultValue();
        }

        public override void CleanupPage()
        {
            // Closing the page without cancel or accept still completes the awaiting caller, for
            // example with 0 when T is int.
            if (!ModalClosedCleanly)
            {
                CloseModalAndReturnDefaultValue();
            }
        }

        private void CloseModalAndReturnDefaultValue()
        {
            //Null handling
            if (_taskCompletionSource != null)
            {
                ModalClosedCleanly = true;
                _taskCompletionSource.SetResult(default(T));
                _taskCompletionSource = null;
            }
        }
        #endregion Class Methods
    }
}
