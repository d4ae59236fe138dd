/*
 * Base for cards that hold a list of item view models, with a full ContentList and a separate
 * DisplayedContentList for what the view shows, plus commands to switch between map and list views
 * that derived cards assign.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class CollectionCardBase<T> : CardBase where T : ViewModelBase
    {
        public ModuleHydratedDTO HydratedModule { get; set; }

        /// <summary>
        /// Both lists start as empty ObservableCollection instances, so bindings never see null
        /// unless a caller assigns one; the setter accepts any IList and raises ContentList.
        /// </summary>
        protected IList<T> _contentList = new ObservableCollection<T>(new List<T>());
        public IList<T> ContentList
        {
            get { return _contentList; }
            set { _contentList = value; NotifyPropertyChanged("ContentList"); }
        }

        protected ObservableCollection<T> _displayedContentList = new ObservableCollection<T>(new List<T>());
        public ObservableCollection<T> DisplayedContentList
        {
            get { return _displayedContentList; }
            set { _displayedContentList = value; NotifyPropertyChanged("DisplayedContentList"); }
        }

        public ICommand GoToSeeMapCommand { get; protected set; }
        public ICommand GoToSeeListCommand { get; protected set; }
    }
}
