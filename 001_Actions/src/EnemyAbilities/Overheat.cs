/*
 * Casts an OverheatAction on the caster with the configured duration and immunity id list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class Overheat : EnemyAbility
	{
		[AbilityAttrib(0)]
		public float duration;

		[AbilityAttrib(1)]
		public List<string> immuns = new List<string>();

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			yield return new Actions.OverheatAction
			{
				duration = this.duration,
				target = e,
				immuns = this.immuns
			};
			yield break;
		}

		/// <summary>
		/// Casting is also blocked while the carrier already reports an Overheat effect, so the
		/// ability does not overlap itself.
		/// </summary>
		public override bool Forbidden(Unit e, InstanceController ic)
		{
			return base.Forbidden(e, ic) || this.carrier.HasEffect<Overheat>();
		}
	}
}
