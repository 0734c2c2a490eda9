/*
 * Raises the player's crit chance by critBuff, registered once under this ability when it is
 * spread.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class Maximus : WeaponAbility
{
	[AbilityAttrib(3)] [IsPercentValue]
	public AbilityStat critBuff = new AbilityStat();

	public override void Spread()
	{
		base.Spread();

		root.player.critChanceAbility.Affect(this, critBuff.value);
	}
}
