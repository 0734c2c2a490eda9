using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Gathers connections (and anything else disposable) so they can all be ended at once; after
/// DisconnectAll it is empty and can gather again. It holds runtime state only, so in the save it
/// is an empty object.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ConnectionCollector : IConnectionCollector, IDisposable, IEnumerable<IDisposable>
{
	[NonSerialized]
	List<IDisposable> connections;

	List<IDisposable> list
	{
		get { return connections ?? (connections = new List<IDisposable>()); }
	}

	public IDisposable add
	{
		set { Add(value); }
	}

	/// <summary>
	/// The pooled object goes back to its pool when the connections are ended.
	/// </summary>
	public InstantiatableInPool addPoolEntry
	{
		set
		{
			var entry = value;
			Add(new DisposableAction(() => entry.Recycle()));
		}
	}

	public void Add(IDisposable connection)
	{
		if (connection != null)
			list.Add(connection);
	}

	public void Collect(IDisposable connection)
	{
		Add(connection);
	}

	public void Set(IDisposable connection)
	{
		Add(connection);
	}

	public void AddRange(IEnumerable<IDisposable> range)
	{
		foreach (var connection in range)
			Add(connection);
	}

	/// <summary>
	/// Disposes everything gathered, in the order it was added. What is added while this runs
	/// stays for the next call.
	/// </summary>
	public void DisconnectAll()
	{
		if (connections == null || connections.Count == 0)
			return;
		var old = connections;
		connections = new List<IDisposable>();
		foreach (var connection in old)
			connection.Dispose();
	}

	public void Dispose()
	{
		DisconnectAll();
	}

	public static ConnectionCollector operator +(ConnectionCollector collector, IDisposable connection)
	{
		collector.Add(connection);
		return collector;
	}

	public IEnumerator<IDisposable> GetEnumerator()
	{
		return list.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
