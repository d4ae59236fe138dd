/*
 * Holds one queued property-change notification without keeping its view model or path string
 * alive. Both are held through weak references, so Source and Path() return null once they are
 * collected.
 */
using TelviVo.ViewModel.Interfaces;
using System;

namespace TelviVo.ViewModelFramework.Spooling
{
    public class NotifyPropertyChangedPayload<T> where T: class, IViewModelBase
    {
        private WeakReference<T> _source = null;
        private WeakReference _path = null;

        public NotifyPropertyChangedPayload(T source, string path)
        {
            _source = new WeakReference<T>(source);
            _path = new WeakReference(path);
        }

        public T Source { get { return _source.GetValue<T>(); } }
        public string Path()
        { return !(_path.IsAlive)? null : _path.Target.ToString(); }
    }
}
