using System;

/// <summary>
/// Taunt: the carrier holds the front slot and cannot be swapped out while it lasts.
/// </summary>
[Serializable]
public class SiegeEffect : SwapBlockerEffect
{
	public override void Spread()
	{
		base.Spread();
		// Leaving the front slot ends the taunt.
		collect = carrier.position.ListenUpdates(val =>
		{
			if (val != 0)
				ToSleep();
		});
	}
}
