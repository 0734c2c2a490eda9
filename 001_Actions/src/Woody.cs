/*
 * On spread, sets the shared minimum damage buff to the edge stat's value, replacing whatever
 * value was there.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class Woody:WeaponAbility
{
	[AbilityAttrib(3)] [IsDamage]
	public AbilityStat edge = new AbilityStat();

	public override void Spread()
	{
		base.Spread();
		root.minDamageBuff.value = edge.value;
	}
}
