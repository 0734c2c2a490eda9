using System;
using System.Collections;

namespace Actions
{
	/// <summary>
	/// The monster rises once in the slot it died in; the risen copy does not rise again.
	/// </summary>
	[Serializable]
	public class Resurrection : Deathrattle
	{
		public override IEnumerator ActivateCoro()
		{
			var pos = carrier.position.value;
			var mi = carrier.mi;
			root.enemies.ClearSlot(pos, false, false);
			yield return new ResurrectToSlot
			{
				mi = mi,
				slot = pos,
				processor = u => u.RemoveEffectOfType<Resurrection>()
			};
		}
	}
}
