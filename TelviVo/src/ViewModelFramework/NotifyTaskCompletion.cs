/*
 * Wraps a task so its progress can be bound to a UI. A task that has already finished has its
 * result copied at construction; an unfinished one is watched, and change notifications are raised
 * when it ends. State properties read the task live, while Result reads a field set only on
 * success.
 */
using System;
using System.Runtime.CompilerServices;
using TelviVo.ViewModel;
using TelviVo.ViewModel.Interfaces;
using TelviVo.ViewModelFramework.Interfaces;
using System.Threading.Tasks;

namespace TelviVo.ViewModelFramework
{
    public sealed class NotifyTaskCompletion<TResult> : ViewModelBase, INotifyTaskCompletion<TResult>
    {
        TResult _result;

        public NotifyTaskCompletion(Task<TResult> task)
        {
            Task = task;
            // A task that has already finished raises no notifications, so a successful result is
            // copied now; a faulted or canceled one leaves Result at its default.
            if (!task.IsCompleted)
                WatchTaskAsync(task);
            else if (task.Status == TaskStatus.RanToCompletion)
                _result = task.Result;
        }

        async Task WatchTaskAsync(Task<TResult> task)
        {
            // Faults and cancellations are swallowed here because they stay reachable through
            // Exception, ErrorMessage and IsCanceled.
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the notifications below
                // are raised there.
                _result = await task.ConfigureAwait(true);
            }
            catch
            { }
            NotifyPropertyChanged(nameof(Status), nameof(IsCompleted), nameof(IsNotCompleted));
            if (task.IsCanceled)
                InvokeNotifyPropertyChanged("IsCanceled");
            else if (task.IsFaulted)
                NotifyPropertyChanged(nameof(IsFaulted), nameof(Exception), nameof(InnerException), nameof(ErrorMessage));
            else
                NotifyPropertyChanged(nameof(IsSuccessfullyCompleted), nameof(Result));
        }

        public Task<TResult> Task { get; private set; }
        public TResult Result1 { get { return (Task.Status == TaskStatus.RanToCompletion) ? Task.Result : default(TResult); } }
        public TResult Result { get { return _result; } }
        public TaskStatus Status { get { return Task.Status; } }
        public bool IsCompleted { get { return Task.IsCompleted; } }
        public bool IsNotCompleted { get { return !Task.IsCompleted; } }
        public bool IsSuccessfullyCompleted { get { return Task.Status == TaskStatus.RanToCompletion; } }
        public bool IsCanceled { get { return Task.IsCanceled; } }
        public bool IsFaulted { get { return Task.IsFaulted; } }
        public AggregateException Exception { get { return Task.Exception; } }
        public Exception InnerException { get { return (Exception == null) ? null : Exception.InnerException; } }
        public string ErrorMessage { get { return (InnerException == null) ? null : InnerException.Message; } }
    }
}
