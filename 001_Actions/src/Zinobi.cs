/*
 * Weapon ability that adds buff times count to each attack's crit chance before yielding a
 * standard weapon attack.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class Zinobi:WeaponAbility
{
	private int count;
	[AbilityAttrib(3)] [IsPercentValue]
	public AbilityStat buff = new AbilityStat();

	public override IEnumerator PushAttack(int attackNumber)
	{
		var hit = Hit();
		hit.critChance += buff.value * count;
		yield return new Actions.WeaponAttack(target, hit, this, GetSequencedSide(attackNumber));
	}
}
