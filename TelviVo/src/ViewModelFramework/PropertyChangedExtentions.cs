/*
 * Lets any IViewModelBase be asked to notify several property names at once, handing the array to
 * its NotifyPropertyChanged call.
 */
using TelviVo.ViewModel.Interfaces;

namespace TelviVo.ViewModelFramework
{
    public static class PropertyChangedExtentions
    {
        public static void NotifyPropertyChanged<T>(
            this T source,
            params string[] properties) where T: IViewModelBase
        {
            source.NotifyPropertyChanged(properties);
        }
    }
}
