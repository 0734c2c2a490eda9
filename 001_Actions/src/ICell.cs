using System;

/// <summary>
/// A value that can be read at any time and that tells its listeners when it changes.
/// </summary>
public interface ICell<T>
{
	T value { get; }

	/// <summary>
	/// Calls the action with each new value, not with the current one.
	/// </summary>
	IDisposable ListenUpdates(Action<T> action);
}
