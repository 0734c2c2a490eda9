/*
 * On death, a unit in front slot 0 plays its sound and explosion and hits the player for max HP
 * times damageCoeff; its slot is cleared either way and the ability goes to sleep.
 */
using System;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class DeathFrontExplosionBoss : Deathrattle
	{
		[AbilityAttrib(0)]
		[EnemyDamageCoeff]
		public float damageCoeff = 1f;

		public override BattleAction Activate()
		{
			// Away from the front the explosion and hit are skipped, and only the slot clearing
			// below runs.
			if (this.carrier.position.value == 0)
			{
				base.PlayDefaultSound();
				this.root.view.ApplyEffectToSquad("Snowman_explosion", 3f, "null");
				this.root.enemies.ClearSlot(this.carrier.position.value, false, false);
				HitResult hitResult = new HitResult
				{
					damage = this.GetDamage(),
					critical = false,
					unit = this.carrier
				};
				this.root.playerHitProcessor.Process(hitResult);
				this.root.DamagePlayer(hitResult.damage);
			}
			this.root.enemies.ClearSlot(this.carrier.position.value, false, false);
			base.ToSleep();
			return null;
		}

		private float GetDamage()
		{
			return this.root.player.maxHp.value * damageCoeff;
		}
	}
}
