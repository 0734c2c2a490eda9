using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A collection of organisms that lives with the organism holding it: its elements get that
/// organism as carrier and its root. Set up, woken, spread and put to sleep with the holder, it
/// does the same to its elements; an element added while it is set up, awake or spread is brought
/// to the same stage at once, and a removed one is put to sleep. An element that falls asleep by
/// itself leaves the collection. Asleep, it keeps its elements.
/// </summary>
[Serializable]
public class BioCollection<T> : InorganicCollection<T>, IOrganism
{
	const int SetUpStage = 1, AwakeStage = 2, SpreadStage = 3;

	[NonSerialized]
	IOrganism carrier;
	[NonSerialized]
	IRoot root;
	[NonSerialized]
	int stage;
	[NonSerialized]
	Dictionary<IOrganism, IDisposable> watched;
	[NonSerialized]
	ConnectionCollector connections;
	[NonSerialized]
	OnceEmptyStream asleep;

	[JsonIgnore]
	public bool isAlive
	{
		get { return stage >= AwakeStage; }
	}

	[JsonIgnore]
	public bool silentDeath { get; set; }

	[JsonIgnore]
	public IOnceEmptyStream fellAsleep
	{
		get { return asleep ?? (asleep = new OnceEmptyStream()); }
	}

	public void DisposeWhenAsleep(IDisposable disposable)
	{
		if (connections == null)
			connections = new ConnectionCollector();
		connections.Add(disposable);
	}

	public void Setup(IOrganism carrier, IRoot root)
	{
		this.carrier = carrier;
		this.root = root;
		if (stage == 0)
			stage = SetUpStage;
		foreach (var item in items.ToArray())
		{
			var organism = item as IOrganism;
			if (organism != null)
				organism.Setup(carrier, root);
		}
	}

	public void WakeUp()
	{
		if (stage >= AwakeStage)
			return;
		stage = AwakeStage;
		foreach (var item in items.ToArray())
		{
			var organism = item as IOrganism;
			if (organism != null && items.Contains(item))
				Wake(organism);
		}
	}

	public void Spread()
	{
		if (stage == SpreadStage)
			return;
		if (stage == AwakeStage)
			stage = SpreadStage;
		foreach (var item in items.ToArray())
		{
			var organism = item as IOrganism;
			if (organism != null && items.Contains(item))
				organism.Spread();
		}
	}

	public void ToSleep()
	{
		if (stage >= AwakeStage)
		{
			stage = SetUpStage;
			var all = items.ToArray();
			for (var i = all.Length - 1; i >= 0; i--)
			{
				var organism = all[i] as IOrganism;
				if (organism != null && Unwatch(organism))
					organism.ToSleep();
			}
		}
		if (connections != null)
			connections.DisconnectAll();
		if (asleep != null)
			asleep.Send();
	}

	void Wake(IOrganism organism)
	{
		organism.WakeUp();
		if (watched == null)
			watched = new Dictionary<IOrganism, IDisposable>();
		watched[organism] = organism.fellAsleep.Listen(() =>
		{
			if (Unwatch(organism))
				Remove((T) organism);
		});
	}

	/// <summary>
	/// False when the organism was not awake here.
	/// </summary>
	bool Unwatch(IOrganism organism)
	{
		IDisposable watch;
		if (watched == null || !watched.TryGetValue(organism, out watch))
			return false;
		watched.Remove(organism);
		watch.Dispose();
		return true;
	}

	protected override void OnInserted(T item)
	{
		var organism = item as IOrganism;
		if (organism == null || stage == 0)
			return;
		organism.Setup(carrier, root);
		if (stage >= AwakeStage)
			Wake(organism);
		if (stage == SpreadStage)
			organism.Spread();
	}

	protected override void OnRemoved(T item)
	{
		var organism = item as IOrganism;
		if (organism != null && Unwatch(organism))
			organism.ToSleep();
	}
}
