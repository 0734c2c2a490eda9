/*
 * Two actions that strip effects from target units with a given power and chance. Purge calls each
 * unit's Purge, ClearMonsterEffect calls PurgeNotVisual. Both do nothing while the player's
 * noPurge flag is set, and both enumerate their targets only when Apply runs.
 */
using System.Collections.Generic;


namespace Actions
{
	public class Purge : InstantAction
	{
		float power;
		float chance;
		public IEnumerable<Unit> enemy;

		/// <summary>
		/// The single-unit form forwards through Lift to the sequence constructor.
		/// </summary>
		public Purge(Unit e, float effectPower, float chance)
			: this(e.Lift(), effectPower, chance)
		{
		}

		public Purge(IEnumerable<Unit> e, float effectPower, float effectChance)
		{
			chance = effectChance;
			power = effectPower;
			enemy = e;
		}

		public override void Apply(InstanceController ic)
		{
			if (ic.player.noPurge.value)
				return;
			foreach (var e in enemy)
				e.Purge(power, chance);
		}
	}

	/// <summary>
	/// Same checks as Purge, but calls PurgeNotVisual on each unit.
	/// </summary>
	public class ClearMonsterEffect : InstantAction
	{
		float power;
		float chance;
		public IEnumerable<Unit> enemy;

		public ClearMonsterEffect(Unit e, float effectPower, float chance)
			: this(e.Lift(), effectPower, chance)
		{
		}

		public ClearMonsterEffect(IEnumerable<Unit> e, float effectPower, float effectChance)
		{
			chance = effectChance;
			power = effectPower;
			enemy = e;
		}

		public override void Apply(InstanceController ic)
		{
			if (ic.player.noPurge.value)
				return;
			foreach (var e in enemy)
				e.PurgeNotVisual(power, chance);
		}
	}
}
