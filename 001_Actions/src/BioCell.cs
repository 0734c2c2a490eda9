using System;
using Newtonsoft.Json;

/// <summary>
/// A cell holding one organism that lives with the organism holding the cell: the value gets that
/// organism as carrier and its root and is set up, woken, spread and put to sleep with it. A new
/// value is brought to the cell's stage before listeners hear of it; the value it replaces is put
/// to sleep first.
/// </summary>
[Serializable]
public class BioCell<T> : ICell<T>, IOrganism where T : class
{
	const int SetUpStage = 1, AwakeStage = 2, SpreadStage = 3;

	T current;

	[NonSerialized]
	Stream<T> update;
	[NonSerialized]
	IOrganism carrier;
	[NonSerialized]
	IRoot root;
	[NonSerialized]
	int stage;
	[NonSerialized]
	IDisposable watch;
	[NonSerialized]
	ConnectionCollector connections;
	[NonSerialized]
	OnceEmptyStream asleep;

	public T value
	{
		get { return current; }
		set
		{
			if (current == value)
				return;
			Leave();
			current = value;
			Enter();
			if (update != null)
				update.Send(value);
		}
	}

	public IDisposable ListenUpdates(Action<T> action)
	{
		if (update == null)
			update = new Stream<T>();
		return update.Listen(action);
	}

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
		var organism = current as IOrganism;
		if (organism != null)
			organism.Setup(carrier, root);
	}

	public void WakeUp()
	{
		if (stage >= AwakeStage)
			return;
		stage = AwakeStage;
		Wake(current as IOrganism);
	}

	public void Spread()
	{
		if (stage == SpreadStage)
			return;
		if (stage == AwakeStage)
			stage = SpreadStage;
		var organism = current as IOrganism;
		if (organism != null)
			organism.Spread();
	}

	public void ToSleep()
	{
		if (stage >= AwakeStage)
		{
			stage = SetUpStage;
			Leave();
		}
		if (connections != null)
			connections.DisconnectAll();
		if (asleep != null)
			asleep.Send();
	}

	/// <summary>
	/// A value that falls asleep by itself stays in the cell, but is not put to sleep again.
	/// </summary>
	void Wake(IOrganism organism)
	{
		if (organism == null)
			return;
		organism.WakeUp();
		watch = organism.fellAsleep.Listen(() => watch = null);
	}

	void Enter()
	{
		var organism = current as IOrganism;
		if (organism == null || stage == 0)
			return;
		organism.Setup(carrier, root);
		if (stage >= AwakeStage)
			Wake(organism);
		if (stage == SpreadStage)
			organism.Spread();
	}

	void Leave()
	{
		if (watch == null)
			return;
		watch.Dispose();
		watch = null;
		((IOrganism) current).ToSleep();
	}
}
