using System;
using System.Collections;

/// <summary>
/// When its carrier dies, the replacement unit takes the carrier's slot. A host, when given, is
/// the unit the replacement stands in for; the replacement is not brought back once the host is
/// dead.
/// </summary>
[Serializable]
public class ReplaceSelf : Deathrattle
{
	[NonSerialized, NotAChild]
	public Unit replacement;
	[NonSerialized, NotAChild]
	public Unit host;

	public override IEnumerator ActivateCoro()
	{
		var slot = carrier.position.value;
		root.enemies.ClearSlot(slot, false, false);
		if (replacement == null || host != null && host.isDead)
			yield break;
		yield return new Actions.SummonToSlot { enemy = replacement, slot = slot, postDelay = 0.3f };
	}
}
