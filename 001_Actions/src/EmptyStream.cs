using System;
using System.Collections.Generic;

/// <summary>
/// A stream without a payload: each Send calls every listener, in the order they started
/// listening; those added by LateListen hear it after all the others.
/// </summary>
[Serializable]
public class EmptyStream : IEmptyStream
{
	[NonSerialized]
	List<Action> listeners;

	[NonSerialized]
	List<Action> lateListeners;

	public IDisposable Listen(Action action)
	{
		if (listeners == null)
			listeners = new List<Action>();
		return Add(listeners, action);
	}

	/// <summary>
	/// Called after every ordinary listener, even ones that start listening later.
	/// </summary>
	public IDisposable LateListen(Action action)
	{
		if (lateListeners == null)
			lateListeners = new List<Action>();
		return Add(lateListeners, action);
	}

	static IDisposable Add(List<Action> list, Action action)
	{
		Action entry = () => action();
		list.Add(entry);
		return new DisposableAction(() => list.Remove(entry));
	}

	public virtual void Send()
	{
		Call(listeners);
		Call(lateListeners);
	}

	static void Call(List<Action> list)
	{
		if (list == null || list.Count == 0)
			return;
		// Walks a copy, so listeners may stop themselves or others while it is being sent.
		foreach (var action in list.ToArray())
		{
			if (list.Contains(action))
				action();
		}
	}

	protected void ClearListeners()
	{
		if (listeners != null)
			listeners.Clear();
		if (lateListeners != null)
			lateListeners.Clear();
	}
}
