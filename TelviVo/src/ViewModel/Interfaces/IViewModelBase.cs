using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TelviVo.ViewModel.Interfaces
{
    /// <summary>
    /// What the navigation, modal and spooling code needs from a view model.
    /// </summary>
    public interface IViewModelBase : INotifyPropertyChanged
    {
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "");
        void NotifyPropertyChanged(params string[] properties);
        void CleanupPage();
        void PageReactivated();
    }
}
