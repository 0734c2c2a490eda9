using System;

/// <summary>
/// An organism that is the root of the organisms below it: its children and theirs get it as
/// their root, while it keeps the carrier and root it was set up with.
/// </summary>
[Serializable]
public class Root<TCarrier, TRoot> : Organism<TCarrier, TRoot>, IRoot
	where TCarrier : class, IOrganism
	where TRoot : class, IRoot
{
}
