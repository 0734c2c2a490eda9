/*
 * Hits the player for the player's maximum HP times damageCoeff, so 200 max HP at 0.25 gives 50;
 * the hit goes through playerHitProcessor before DamagePlayer applies hit.damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EnemyAbilities
{
	[Serializable]
	public class Boom : EnemyAbility
	{
		[AbilityAttrib(0)]
		[EnemyDamageCoeff]
		public float damageCoeff = 1f;

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			HitResult hit = new HitResult
			{
				damage = this.root.player.maxHp.value * this.damageCoeff,
				critical = false,
				unit = this.carrier
			};
			this.root.playerHitProcessor.Process(hit);
			this.root.DamagePlayer(hit.damage);
			yield break;
		}
	}
}
