// Stand-in for UniRx: Disposable (Create, Empty) and CompositeDisposable.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
	public static class Disposable
	{
		public static readonly IDisposable Empty = new AnonymousDisposable(null);

		public static IDisposable Create(Action disposeAction) => new AnonymousDisposable(disposeAction);

		sealed class AnonymousDisposable : IDisposable
		{
			Action action;

			public AnonymousDisposable(Action action) { this.action = action; }

			public void Dispose()
			{
				var a = action;
				action = null;
				if (a != null) a();
			}
		}
	}

	public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
	{
		readonly List<IDisposable> items = new List<IDisposable>();
		bool disposed;

		public int Count => items.Count;
		public bool IsReadOnly => false;
		public bool IsDisposed => disposed;

		/// <summary>
		/// A null item is kept here and only fails when the collection is cleared or disposed,
		/// unlike UniRx, which throws ArgumentNullException in Add.
		/// </summary>
		public void Add(IDisposable item)
		{
			if (disposed) { item.Dispose(); return; }
			items.Add(item);
		}

		public bool Remove(IDisposable item)
		{
			if (!items.Remove(item)) return false;
			item.Dispose();
			return true;
		}

		public void Clear()
		{
			var copy = items.ToArray();
			items.Clear();
			foreach (var d in copy) d.Dispose();
		}

		public void Dispose()
		{
			disposed = true;
			Clear();
		}

		public bool Contains(IDisposable item) => items.Contains(item);
		public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
		public IEnumerator<IDisposable> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
