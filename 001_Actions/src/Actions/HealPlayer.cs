/*
 * Heals the player by healAmmount, scaled by critMultiplier (default 1) when a roll falls below
 * the action's crit chance plus the player's ability crit chance.
 */
namespace Actions
{
	public class HealPlayer : InstantAction
	{
		public float healAmmount;
		public float critChance;
		public float critMultiplier = 1;

		public override void Apply(InstanceController ic)
		{
			var power = ic.randomValue < critChance + ic.player.critChanceAbility.value
				? critMultiplier
				: 1;
			ic.HealPlayer(power * healAmmount);
		}
	}
}
