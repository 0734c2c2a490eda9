// Stand-in for UniRx: Subject<T> and ReactiveProperty<T>, observables that notify their subscribers.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
	{
		readonly List<IObserver<T>> observers = new List<IObserver<T>>();
		bool stopped;
		Exception error;

		public void OnNext(T value)
		{
			if (stopped) return;
			foreach (var o in observers.ToArray()) o.OnNext(value);
		}

		public void OnError(Exception e)
		{
			if (stopped) return;
			stopped = true;
			error = e;
			var copy = observers.ToArray();
			observers.Clear();
			foreach (var o in copy) o.OnError(e);
		}

		public void OnCompleted()
		{
			if (stopped) return;
			stopped = true;
			var copy = observers.ToArray();
			observers.Clear();
			foreach (var o in copy) o.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (stopped)
			{
				if (error != null) observer.OnError(error); else observer.OnCompleted();
				return Disposable.Empty;
			}
			observers.Add(observer);
			return Disposable.Create(() => observers.Remove(observer));
		}

		/// <summary>
		/// Afterwards a new subscriber just gets OnCompleted, unlike UniRx, where Subscribe and
		/// OnNext on a disposed Subject throw ObjectDisposedException.
		/// </summary>
		public void Dispose()
		{
			stopped = true;
			observers.Clear();
		}
	}

	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		T value;
		[NonSerialized] Subject<T> changed;

		public ReactiveProperty() { }
		public ReactiveProperty(T initialValue) { value = initialValue; }

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				if (changed != null) changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (changed == null) changed = new Subject<T>();
			observer.OnNext(value);
			return changed.Subscribe(observer);
		}

		public void Dispose()
		{
			if (changed != null) changed.OnCompleted();
		}

		public override string ToString() => value == null ? "(null)" : value.ToString();
	}
}
