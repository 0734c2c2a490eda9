public interface IOrganism: ILiving
{
	/// <summary>
	/// start organism and link it with owner and root
	/// </summary>
	/// <param name="carrier">Patient zero</param>
	/// <param name="root">Root container for global needs</param>
	void Setup(IOrganism carrier, IRoot root);

	void WakeUp();
	void Spread();
	void ToSleep();

	bool silentDeath { get; set; }
}

/// <summary>
/// Organism that know his 'Owner' & 'Root'
/// </summary>
public interface IOrganism<out TCarrier, out TRoot>: IOrganism
	where TCarrier: class, IOrganism
	where TRoot: class, IRoot
{
	/// <summary>
	/// Covariant: an organism with a derived carrier or root type fits where a base type is
	/// expected.
	/// </summary>
	TCarrier carrier { get; }
	TRoot root { get; }
}
