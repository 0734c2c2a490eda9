/*
 * Applies one attack to the player. A roll against miss chance plus evade chance may cancel it and
 * signal the source unit. Otherwise the damage is reduced by the player's multiplier, shown on the
 * squad and passed through the hit processor before it is dealt.
 */
namespace Actions
{
	public class DamagePlayer : InstantAction
	{
		public float damage;
		public float missChance;
		public bool missed;
		public Unit source;
		public float finalDamage;

		public override bool hideHands
		{
			get
			{
				return false;
			}
		}

		public override void Apply(InstanceController ic)
		{
			// Example: missChance 0.1 and evade 0.15 turn any random value below 0.25 into a miss.
			if (ic.randomValue < missChance + ic.player.evadeChance.value)
			{
				missed = true;
				if (source != null)
				{
					source.missed.Send();
					if (source != null && source.mi != null)
						ic.root.logger.Log("missed on " + source.mi.id);
				}
				return;

			}
			finalDamage = damage;
			// The multiplier is a reduction fraction: 0.2 turns 50 damage into 40.
			finalDamage -= finalDamage * ic.player.damageToPlayerMultiplier.value;
			HitResult dmgInfo = new HitResult();
			dmgInfo.damage = finalDamage;
			dmgInfo.critical = false;
			dmgInfo.unit = source;
			// A hit without a source (a bleed tick) gets the plain squad effect.
			if (source != null && source.mi != null && source.mi.monsterType != MonsterType.Casual)
			{
				ic.view.ApplyEffectToSquad("player_damage", 1, "appear_strong");
				ic.view.ShakeCamera(2);
			}
			else
				ic.view.ApplyEffectToSquad("player_damage", 1, "null");
			// The amount dealt is read back from dmgInfo after the processor has run, so any
			// change the processor makes there takes effect.
			ic.playerHitProcessor.Process(dmgInfo);
			ic.DamagePlayer(dmgInfo.damage);
		}
	}
}
