/*
 * Weapon ability holding a friendBuff damage stat; Spread adds nothing beyond the base setup.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class Idle:WeaponAbility
{
	[AbilityAttrib(3)] [IsDamage]
	public AbilityStat friendBuff = new AbilityStat();

	public override void Spread()
	{
		base.Spread();
	}
}
