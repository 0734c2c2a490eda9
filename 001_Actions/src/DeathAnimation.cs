using System;
using System.Collections;

/// <summary>
/// Keeps the slot through the death so the dying monster's animation can play out.
/// </summary>
[Serializable]
public class DeathAnimation : Deathrattle
{
	public float duration = 1f;

	public override IEnumerator ActivateCoro()
	{
		// Clearing the slot sends the death the view animates; the wait lets it play out.
		root.enemies.ClearSlot(carrier.position.value, false, false);
		yield return root.view.GetWait(duration);
	}
}
