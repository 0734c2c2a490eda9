using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A living part of the game model, in a tree under a root.
/// Setup links it to its carrier (what holds it) and its root and sets up its children: the
/// organisms its fields hold (BioCollections and BioCells too) unless marked [NotAChild]. They get
/// this as carrier and the same root, or this when it is a root itself.
/// WakeUp brings it and then its children to life; Spread then lets it and its children connect
/// to the rest of the tree. ToSleep puts its children and then it to sleep, ends whatever was
/// collected or handed to DisposeWhenAsleep, and tells fellAsleep. It can be woken again.
/// Links and living state are runtime only: neither the save nor the design data holds them.
/// </summary>
[Serializable]
public class Organism<TCarrier, TRoot> : IOrganism<TCarrier, TRoot>
	where TCarrier : class, IOrganism
	where TRoot : class, IRoot
{
	[NonSerialized, JsonIgnore]
	public TCarrier carrier;

	[NonSerialized, JsonIgnore]
	public TRoot root;

	/// <summary>
	/// The children found by the last Setup.
	/// </summary>
	[NonSerialized, JsonIgnore]
	public List<IOrganism> children;

	[NonSerialized]
	bool alive;

	[NonSerialized]
	ConnectionCollector connections;

	[NonSerialized]
	OnceEmptyStream asleep;

	TCarrier IOrganism<TCarrier, TRoot>.carrier
	{
		get { return carrier; }
	}

	TRoot IOrganism<TCarrier, TRoot>.root
	{
		get { return root; }
	}

	[JsonIgnore]
	public virtual bool isAlive
	{
		get { return alive; }
	}

	[JsonIgnore]
	public bool silentDeath { get; set; }

	[JsonIgnore]
	public IOnceEmptyStream fellAsleep
	{
		get { return asleep ?? (asleep = new OnceEmptyStream()); }
	}

	/// <summary>
	/// Ended when this falls asleep.
	/// </summary>
	[JsonIgnore]
	public IDisposable collect
	{
		set { DisposeWhenAsleep(value); }
	}

	public void DisposeWhenAsleep(IDisposable disposable)
	{
		if (connections == null)
			connections = new ConnectionCollector();
		connections.Add(disposable);
	}

	/// <summary>
	/// Ends what was collected so far and keeps living.
	/// </summary>
	public void DisconnectTails()
	{
		if (connections != null)
			connections.DisconnectAll();
	}

	/// <summary>
	/// Gives it a fresh fell-asleep stream, so listeners of the old one (e.g. on copies made from
	/// it) are no longer told.
	/// </summary>
	public void SetFeelStream(OnceEmptyStream stream)
	{
		asleep = stream;
	}

	public void RegisterChildren()
	{
		children = OrganismApi.Children(this);
	}

	/// <summary>
	/// A carrier or root of another type than this organism takes is left null.
	/// </summary>
	public virtual void Setup(IOrganism carrier, IRoot root)
	{
		this.carrier = carrier as TCarrier;
		this.root = root as TRoot;
		RegisterChildren();
		var childRoot = this as IRoot ?? root;
		foreach (var child in children)
			child.Setup(this, childRoot);
	}

	public virtual void WakeUp()
	{
		alive = true;
		if (children != null)
			foreach (var child in children)
				child.WakeUp();
	}

	public virtual void Spread()
	{
		if (children != null)
			foreach (var child in children)
				child.Spread();
	}

	/// <summary>
	/// Children are put to sleep only when this was awake, last one first.
	/// </summary>
	public virtual void ToSleep()
	{
		var wasAlive = alive;
		alive = false;
		if (wasAlive && children != null)
			for (var i = children.Count - 1; i >= 0; i--)
				children[i].ToSleep();
		DisconnectTails();
		if (asleep != null)
			asleep.Send();
	}
}
