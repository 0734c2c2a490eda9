using System;
using System.Collections;

/// <summary>
/// A hit on whoever stands in a slot that an evading unit dodges; the callback runs only for a
/// hit that lands.
/// </summary>
public class DamageAvoidable : TargetedAction
{
	Action<HitResult> onHit;

	public DamageAvoidable(int slot, HitInfo hitinfo, BaseAbility src, Action<HitResult> onHit = null)
		: base(slot, hitinfo, src)
	{
		this.onHit = onHit;
	}

	public override IEnumerator Do(InstanceController ic, Unit target)
	{
		var evasion = target.GetEffect<EnemyAbilities.Evasion>();
		if (evasion != null)
		{
			// One evasion dodges one hit.
			evasion.ToSleep();
			ic.view.ShowImmuneEffect(1, target.position.value);
			yield break;
		}
		var damage = new Actions.DamageEnemies(target, hit);
		yield return damage;
		if (onHit != null)
			onHit(damage.damageDone);
	}
}
