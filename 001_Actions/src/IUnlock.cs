/// <summary>
/// Declares an unlock with an id and a state that applies its effect to a body and an organism.
/// </summary>
public interface IUnlock
{
	string id { get; }
	bool isUnlock { get; }

	void ApllyEffect(PrimalBody body, Organism<InstanceController, InstanceController> organism);
}
