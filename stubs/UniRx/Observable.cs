// Stand-in for UniRx: Observable (WhenAll, Delay), the Subscribe/AddTo extensions and the UnityEvent/UI *AsObservable extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
	sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;
		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
		public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer) ?? Disposable.Empty;
	}

	/// <summary>
	/// These observers keep passing notifications after an error or completion, unlike the
	/// observers UniRx's Subscribe builds, which ignore everything after the first error or
	/// completion.
	/// </summary>
	sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value) { if (onNext != null) onNext(value); }
		public void OnError(Exception error)
		{
			if (onError == null) throw error;
			onError(error);
		}
		public void OnCompleted() { if (onCompleted != null) onCompleted(); }
	}

	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

		// Emits one array holding the last value of every source, in source order, once all have completed.
		public static IObservable<T[]> WhenAll<T>(IEnumerable<IObservable<T>> sources)
		{
			var list = sources.ToArray();
			return Create<T[]>(observer =>
			{
				if (list.Length == 0)
				{
					observer.OnNext(new T[0]);
					observer.OnCompleted();
					return Disposable.Empty;
				}
				var values = new T[list.Length];
				var remaining = list.Length;
				var failed = false;
				var subscriptions = new CompositeDisposable();
				for (var i = 0; i < list.Length; i++)
				{
					var index = i;
					subscriptions.Add(list[i].Subscribe(new AnonymousObserver<T>(
						v => values[index] = v,
						e =>
						{
							if (failed) return;
							failed = true;
							observer.OnError(e);
						},
						() =>
						{
							if (failed || --remaining > 0) return;
							observer.OnNext(values);
							observer.OnCompleted();
						})));
				}
				return subscriptions;
			});
		}

		public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) => WhenAll((IEnumerable<IObservable<T>>)sources);

		// Passes every notification on after the given time of the host's frames.
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(observer =>
			{
				var alive = true;
				// Errors wait out the delay too and follow the values before them, unlike UniRx's
				// Delay, which passes an error on at once and drops the values still waiting.
				var subscription = source.Subscribe(new AnonymousObserver<T>(
					v => MainThreadDispatcher.Schedule(dueTime, () => { if (alive) observer.OnNext(v); }),
					e => MainThreadDispatcher.Schedule(dueTime, () => { if (alive) observer.OnError(e); }),
					() => MainThreadDispatcher.Schedule(dueTime, () => { if (alive) observer.OnCompleted(); })));
				return Disposable.Create(() =>
				{
					alive = false;
					subscription.Dispose();
				});
			});
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => source.Subscribe(new AnonymousObserver<T>(onNext, onError, null));
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}
	}

	public static class UnityEventExtensions
	{
		public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
		{
			return Observable.Create<Unit>(observer =>
			{
				UnityAction handler = () => observer.OnNext(Unit.Default);
				unityEvent.AddListener(handler);
				return Disposable.Create(() => unityEvent.RemoveListener(handler));
			});
		}

		public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
		{
			return Observable.Create<T>(observer =>
			{
				UnityAction<T> handler = observer.OnNext;
				unityEvent.AddListener(handler);
				return Disposable.Create(() => unityEvent.RemoveListener(handler));
			});
		}
	}

	public static class UnityUIComponentExtensions
	{
		// Sends the current state first, then every change.
		public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
		{
			return Observable.Create<bool>(observer =>
			{
				observer.OnNext(toggle.isOn);
				return toggle.onValueChanged.AsObservable().Subscribe(observer);
			});
		}

		// Sends every change of the text (not the current text).
		public static IObservable<string> OnValueChangeAsObservable(this InputField inputField) => inputField.onValueChanged.AsObservable();
	}
}
