using System.ComponentModel;
using System.Threading.Tasks;

namespace TelviVo.ViewModelFramework.Interfaces
{
    /// <summary>
    /// A task whose state can be bound to.
    /// </summary>
    public interface INotifyTaskCompletion<TResult> : INotifyPropertyChanged
    {
        Task<TResult> Task { get; }
        TResult Result { get; }
    }
}
