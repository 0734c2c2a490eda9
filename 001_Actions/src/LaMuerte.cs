/*
 * Each Purge action adds one charge and resets a countdown to interval. While both are positive,
 * attacks gain damage times charges times buff. Once the countdown reaches zero, each attack drops
 * one charge.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class LaMuerte:WeaponAbility
{
	private int curr;

	private int charged;
	[AbilityAttrib(3)]
	public AbilityStat buff = new AbilityStat();

	[AbilityAttrib(4)]
	public AbilityStat interval = new AbilityStat();

	public override void Spread()
	{
		base.Spread();

		collect = root.actionDone.Listen(v =>
		                                 {
			                                 if (v is Actions.Purge)
			                                 {
				                                 charged++;
				                                 curr = (int)interval.value;
			                                 }
		                                 });
	}

	public override IEnumerator PushAttack(int attackNumber)
	{
		var hit = Hit();
		if (charged > 0 && curr > 0)
		{
			// With two charges and buff 0.5, damage 10 becomes 20.
			hit.damage += hit.damage * charged * buff.value;
			curr--;
		}
		
		if (curr <= 0 && charged > 0)
		{
			charged--;
		}

		yield return new Actions.WeaponAttack(target, hit, this, GetSequencedSide(attackNumber));
	}
}
