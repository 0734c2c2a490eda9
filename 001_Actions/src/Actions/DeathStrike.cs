using System;
using System.Collections;

namespace Actions
{
	/// <summary>
	/// A dying monster lands one last hit on the player, from whatever slot it dies in.
	/// </summary>
	[Serializable]
	public class DeathStrike : Deathrattle
	{
		[AbilityAttrib(0), EnemyDamageCoeff]
		public float damageCoeff = 1f;

		public override IEnumerator ActivateCoro()
		{
			var pos = carrier.position.value;
			PlayDefaultSound();
			root.view.ShowPlayerHit(pos);
			yield return new DamagePlayer
			{
				damage = damageCoeff * GameData.instance.battleDesign.baseMobDamage * carrier.mi.damageMult * carrier.mi.damageLevelCoef,
				source = carrier
			};
			root.enemies.ClearSlot(pos, false, false);
		}
	}
}
