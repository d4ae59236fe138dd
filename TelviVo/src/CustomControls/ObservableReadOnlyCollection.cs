/*
 * Read-only view over an ObservableCollection that exposes indexing, Count, enumeration and change
 * notifications but no way to add or remove items. It keeps the reference it is given, so changes
 * made to the inner collection show up here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TelviVo.CustomControls
{
	public class ObservableReadOnlyCollection<T> : IObservableReadOnlyCollection<T>
	{	
		public ObservableCollection<T> _inner;

		public ObservableReadOnlyCollection(ObservableCollection<T> inner)
		{
			this._inner = inner;
		}

		public T this[int i]
		{
			get { return _inner[i]; }
		}

		public int Count
		{
			get { return _inner.Count; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _inner.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _inner.GetEnumerator();
		}

		/// <summary>
		/// Handlers are attached straight to the inner collection, so events arrive with that
		/// collection as sender.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { _inner.CollectionChanged += value; }
			remove { _inner.CollectionChanged -= value; }
		}
	}
}
