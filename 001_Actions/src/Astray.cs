using System;

/// <summary>
/// An organism whose carrier and root are of one kind, such as a card that the body holds
/// directly or a deck holds for a battle. With notACarrier set its children are carried by its
/// own carrier instead of by it.
/// </summary>
[Serializable]
public class Astray<T> : Organism<T, T> where T : class, IOrganism, IRoot
{
	public bool notACarrier;

	public override void Setup(IOrganism carrier, IRoot root)
	{
		this.carrier = carrier as T;
		this.root = root as T;
		RegisterChildren();
		foreach (var child in children)
			child.Setup(notACarrier ? carrier : this, this as IRoot ?? root);
	}
}
