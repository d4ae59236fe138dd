using System.Collections.Generic;
using System.Collections.Specialized;

namespace TelviVo.CustomControls
{
	/// <summary>
	/// A list that can be read and watched but not changed.
	/// </summary>
	public interface IObservableReadOnlyCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged
	{
	}
}
