using System;
using System.Collections;

/// <summary>
/// Card that spins the enemies round one slot.
/// </summary>
[Serializable]
public class DiscoBalls : BaseAbility
{
	public override IEnumerator Push()
	{
		yield return new Actions.CycleSwap(this);
	}
}
