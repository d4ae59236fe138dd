/*
 * Generic view model around one model object: replacing Item raises a change notification for it,
 * while the parameterless constructor leaves the object at its type's default.
 */
using TelviVo.ViewModel;

namespace TelviVo.ViewModelFramework
{
    public class ModelWrapper<T>: ViewModelBase
    {
        protected T _item;

        public ModelWrapper()
        {
            _item = _item ?? default(T);
        }

        public ModelWrapper(T item)
        {
            Item = item;
        }

        public T Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                NotifyPropertyChanged(nameof(Item));
            }
        }
    }
}
