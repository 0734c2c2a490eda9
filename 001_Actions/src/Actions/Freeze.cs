/*
 * Freezes each target unit for a duration, passing the power and chance through to each unit's own
 * Freeze.
 */
using System.Collections.Generic;


namespace Actions
{
	public class Freeze : InstantAction
	{
		float power;
		float chance;
		public float duration;
		public IEnumerable<Unit> enemy;

		/// <summary>
		/// The single-unit form forwards through Lift to the sequence constructor.
		/// </summary>
		public Freeze(Unit e, float effectPower, float chance, float seconds)
			: this(e.Lift(), effectPower, chance, seconds)
		{
		}

		public Freeze(IEnumerable<Unit> e, float effectPower, float effectChance, float seconds)
		{
			power = effectPower;
			// The sequence is stored as given and enumerated only when Apply runs.
			enemy = e;
			chance = effectChance;
			duration = seconds;
		}

		public override void Apply(InstanceController ic)
		{
			foreach (var e in enemy)
			{
				e.Freeze(duration, power, chance);
			}
		}
	}
}
