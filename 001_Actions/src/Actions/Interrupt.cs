/*
 * Interrupts each target unit for the given duration with the given power.
 */
using System.Collections.Generic;


namespace Actions
{
	public class Interrupt : InstantAction
	{
		public float power;
		public float duration;
		public IEnumerable<Unit> enemy;

		/// <summary>
		/// The single-unit form forwards through Lift; the sequence is enumerated only in Apply.
		/// </summary>
		public Interrupt(Unit e, float effectPower, float duration)
			: this(e.Lift(), effectPower, duration)
		{
		}

		public Interrupt(IEnumerable<Unit> e, float effectPower, float duration)
		{
			power = effectPower;
			enemy = e;
			this.duration = duration;
		}

		public override void Apply(InstanceController ic)
		{
			foreach (var e in enemy)
			{
				e.Interrupt(duration, power);
			}
		}
	}
}
