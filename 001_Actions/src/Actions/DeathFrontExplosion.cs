using System;
using System.Collections;

namespace Actions
{
	/// <summary>
	/// A monster that dies in the front slot explodes in the player's face for damageCoeff of a
	/// base mob hit; from any other slot it just leaves.
	/// </summary>
	[Serializable]
	public class DeathFrontExplosion : Deathrattle
	{
		[AbilityAttrib(0), EnemyDamageCoeff]
		public float damageCoeff = 1f;

		public override IEnumerator ActivateCoro()
		{
			var pos = carrier.position.value;
			if (pos == 0)
			{
				PlayDefaultSound();
				root.view.ApplyEffectToSquad("Snowman_explosion", 3f);
				yield return new DamagePlayer
				{
					damage = damageCoeff * GameData.instance.battleDesign.baseMobDamage * carrier.mi.damageMult * carrier.mi.damageLevelCoef,
					source = carrier
				};
			}
			root.enemies.ClearSlot(pos, false, false);
		}
	}
}
