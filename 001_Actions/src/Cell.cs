using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A writable reactive value. Setting an equal value notifies no one. In the save only the value
/// is written; listeners and the followed input cell are runtime state.
/// </summary>
[Serializable]
public class Cell<T> : ICell<T>
{
	T val;

	[NonSerialized]
	Stream<T> update;

	[NonSerialized]
	IDisposable inputConnection;

	public Cell()
	{
	}

	public Cell(T initial)
	{
		val = initial;
	}

	public T value
	{
		get { return val; }
		set
		{
			if (EqualityComparer<T>.Default.Equals(val, value))
				return;
			val = value;
			SendUpdate();
		}
	}

	/// <summary>
	/// Tells the listeners the current value again, even though it has not changed.
	/// </summary>
	protected void SendUpdate()
	{
		if (update != null)
			update.Send(val);
	}

	[JsonIgnore]
	public T Value
	{
		get { return value; }
		set { this.value = value; }
	}

	[JsonIgnore]
	public IStream<T> updates
	{
		get { return update ?? (update = new Stream<T>()); }
	}

	public virtual IDisposable ListenUpdates(Action<T> action)
	{
		return updates.Listen(action);
	}

	/// <summary>
	/// Calls the action with the current value at once, then with every change.
	/// </summary>
	public IDisposable Bind(Action<T> OnChange)
	{
		OnChange(value);
		return ListenUpdates(OnChange);
	}

	public IDisposable OnChanged(Action action)
	{
		return ListenUpdates(_ => action());
	}

	/// <summary>
	/// From now on this cell follows the input: it takes its value at once and each change after.
	/// A previous input is dropped; null only drops it.
	/// </summary>
	public void SetInputCell(ICell<T> input = null)
	{
		ResetInputStream();
		if (input != null)
			inputConnection = CellReactiveApi.Bind(input, v => value = v);
	}

	/// <summary>
	/// Stops following the input cell; the value stays where it is.
	/// </summary>
	public void ResetInputStream()
	{
		if (inputConnection == null)
			return;
		inputConnection.Dispose();
		inputConnection = null;
	}

	public override string ToString()
	{
		return val == null ? string.Empty : val.ToString();
	}
}

/// <summary>
/// A cell whose value carries a second piece of data with it, such as the time it was taken.
/// </summary>
[Serializable]
public class Cell<T, TStamp> : Cell<T>
{
	public TStamp stamp;

	public Cell()
	{
	}

	public Cell(T initial, TStamp stamp) : base(initial)
	{
		this.stamp = stamp;
	}
}
