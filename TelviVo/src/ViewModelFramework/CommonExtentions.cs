/*
 * Reads a weak reference's target in one call, giving null once the object has been collected.
 */
using System;

namespace TelviVo.ViewModelFramework
{
    public static class CommonExtentions
    {
        public static T GetValue<T>(this WeakReference<T> sourceReference) where T : class
        {
            T _source;
            return sourceReference.TryGetTarget(out _source) ? _source : null;
        }
    }
}
