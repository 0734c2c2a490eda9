using System;
using System.Collections.Generic;

/// <summary>
/// Sends each value to every listener, in the order they started listening; listeners added by
/// LateListen hear it after all the others. Listening returns the handle that stops it.
/// </summary>
[Serializable]
public class Stream<T> : IStream<T>
{
	[NonSerialized]
	List<Action<T>> listeners;
	[NonSerialized]
	List<Action<T>> lateListeners;

	public IDisposable Listen(Action<T> action)
	{
		if (listeners == null)
			listeners = new List<Action<T>>();
		return Add(listeners, action);
	}

	public IDisposable Listen(Action action)
	{
		return Listen(_ => action());
	}

	public IDisposable LateListen(Action<T> action)
	{
		if (lateListeners == null)
			lateListeners = new List<Action<T>>();
		return Add(lateListeners, action);
	}

	static IDisposable Add(List<Action<T>> list, Action<T> action)
	{
		// A wrapper per subscription, so the same delegate listening twice is removed only once.
		Action<T> entry = val => action(val);
		list.Add(entry);
		return new DisposableAction(() => list.Remove(entry));
	}

	public virtual void Send(T val)
	{
		// A copy is walked, so a listener may stop itself or others; one stopped before its turn
		// is skipped.
		Call(listeners, val);
		Call(lateListeners, val);
	}

	static void Call(List<Action<T>> list, T val)
	{
		if (list == null || list.Count == 0)
			return;
		var copy = list.ToArray();
		foreach (var action in copy)
		{
			if (list.Contains(action))
				action(val);
		}
	}

	public void ClearListeners()
	{
		if (listeners != null)
			listeners.Clear();
		if (lateListeners != null)
			lateListeners.Clear();
	}
}

/// <summary>
/// A stream of pairs that can also be sent and heard as two separate values.
/// </summary>
[Serializable]
public class Stream<T1, T2> : Stream<UniRx.Tuple<T1, T2>>
{
	public void Send(T1 val1, T2 val2)
	{
		Send(new UniRx.Tuple<T1, T2>(val1, val2));
	}

	public IDisposable Listen(Action<T1, T2> action)
	{
		return Listen(t => action(t.Item1, t.Item2));
	}
}

/// <summary>
/// A stream of four values sent together.
/// </summary>
[Serializable]
public class Stream<T1, T2, T3, T4> : Stream<UniRx.Tuple<T1, T2, T3, T4>>
{
	public void Send(T1 val1, T2 val2, T3 val3, T4 val4)
	{
		Send(new UniRx.Tuple<T1, T2, T3, T4>(val1, val2, val3, val4));
	}

	public IDisposable Listen(Action<T1, T2, T3, T4> action)
	{
		return Listen(t => action(t.Item1, t.Item2, t.Item3, t.Item4));
	}
}
