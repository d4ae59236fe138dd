/*
 * Holds the state shared by assessment and survey list rows: a name, module id, instance count, a
 * loading flag, the loaded instances of type T and the row's panel animator. InstanceCount,
 * LoadingInstances and Instances raise change notifications, while Name, ModuleContentId and
 * AnimationPanel do not, so those must be set before the view binds. The commands have protected
 * setters, so each derived row assigns its own actions.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace TelviVo.ViewModel
{
    public class AssessmentSurveyListItemVMBase<T> : ViewModelBase
    {
        private int _instanceCount;
        private bool _loadingInstances;
        private ObservableCollection<T> _instances;

        #region Properties

        public string Name { get; set; }
        public int ModuleContentId { get; set; }

        public int InstanceCount { get { return _instanceCount; } set { _instanceCount = value; NotifyPropertyChanged("InstanceCount"); } }

        public bool LoadingInstances { get { return _loadingInstances; } set { _loadingInstances = value; NotifyPropertyChanged("LoadingInstances"); } }

        public ObservableCollection<T> Instances { get { return _instances; } set { _instances = value; NotifyPropertyChanged("Instances"); } }
        public AnimatedPanelVMBase AnimationPanel { get; set; }

        public ICommand AssessmentSurveyTappedCommand { get; protected set; }

        public ICommand AddInstanceCommand { get; protected set; }
        public ICommand EditInstanceCommand { get; protected set; }
        public ICommand RefreshInstancesCommand { get; protected set; }
        public ICommand SeeMoreInstancesCommand { get; protected set; }


        #endregion Properties
    }
}
