using System;
using System.Collections;

namespace EnemyAbilities
{
	/// <summary>
	/// Card that roots the target enemy in a vegetable state: it cannot charge for the duration.
	/// </summary>
	[Serializable]
	public class Vegetality : BaseAbility
	{
		[AbilityAttrib(0)]
		public Stats.Duration duration = new Stats.Duration();

		public override IEnumerator Push()
		{
			yield return new VegetalityAction(target, null, this);
		}

		public class VegetalityAction : TargetedAction
		{
			public VegetalityAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) : base(intarget, hitinfo, src)
			{
			}

			public override IEnumerator Do(InstanceController ic, Unit target)
			{
				var src = (Vegetality) source;
				target.PushEffect(ic.NewEnemyEffect<VegetalityEffect>(src.duration.value, src.power.value));
				yield break;
			}
		}
	}
}
