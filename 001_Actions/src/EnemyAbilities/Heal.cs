using System;
using System.Collections;

namespace EnemyAbilities
{
	/// <summary>
	/// Heals one unit (the caster itself unless a subclass picks another) by healCoeff times the
	/// base heal amount, scaled by the target's hp level.
	/// </summary>
	[Serializable]
	public class Heal : EnemyAbility
	{
		[AbilityAttrib(0), EnemyHealCoeff]
		public float healCoeff = 1f;

		public virtual Unit FindTarget()
		{
			return carrier;
		}

		public override bool Forbidden(Unit e, InstanceController ic)
		{
			return base.Forbidden(e, ic) || FindTarget() == null;
		}

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			var target = FindTarget();
			if (target == null)
				yield break;
			yield return new Actions.HealEnemies
			{
				enemies = target.Lift(),
				hp = healCoeff * GameData.instance.battleDesign.baseHealAmount * target.mi.hpLevelCoef
			};
		}
	}
}
